/*
 * Keeps a running, bindable log of game manager service events and status messages. Each
 * overridden handler calls its base handler first, then formats one line from the event arguments
 * and appends it through AddLogData. Process start and stop lines are added only while
 * WatchProcesses is true. Messages published on StatusMessageEvent are appended too, delivered on
 * the UI thread. The collection is registered with WPF's EnableCollectionSynchronization against
 * syncLock, and both adding and clearing take that same lock, so the binding engine and writers on
 * any thread coordinate. CommandClearLogs empties the log.
 */
using GameManagerTestAppCore.Models;
using Prism.Commands;
using Prism.Events;
using Ixtelin.GameManagerClientLib;
using Ixtelin.GameScannerCommon;
using System;
using System.Collections.ObjectModel;
using System.Windows.Data;
using System.Windows.Input;

namespace GameManagerTestAppCore.ViewModels
{
    public class LoggerControlViewModel : HubClientViewModelBase
    {
        /// <summary>
        /// Lock registration happens only in the constructor, for this initial collection; the
        /// LogData setter installs a collection without registering it.
        /// </summary>
        private ObservableCollection<LogData> logData;
        /// <summary>
        /// Checked at each process event. Events that arrive while it is false are dropped, so
        /// turning it on later does not recover them.
        /// </summary>
        private bool watchProcesses;

        public LoggerControlViewModel(ISharedResources sharedResources, IEventAggregator eventAggregator)
            : base(sharedResources, eventAggregator)
        {
            logData = new ObservableCollection<LogData>();
            // Registering before subscribing ensures the collection is synchronized before any
            // message can be added. WPF then takes syncLock when it reads a collection changed off
            // the UI thread.
            BindingOperations.EnableCollectionSynchronization(logData, syncLock);
            // ThreadOption.UIThread makes Prism invoke the handler on the UI thread; it still adds
            // through the lock like every other writer.
            StatusMessageEvent.Subscribe(OnStatusMessageEventHandler, ThreadOption.UIThread);
            InitializeCommands();
        }

        /// <summary>
        /// Static, so every instance shares one lock object. Every change to the log takes it.
        /// </summary>
        private static object syncLock = new object();

        /// <summary>
        /// Bound to ClearLogs and always enabled, since no can-execute check is given.
        /// </summary>
        public ICommand CommandClearLogs { get; private set; }

        public ObservableCollection<LogData> LogData
        {
            get { return logData; }
            set { SetProperty(ref logData, value); }
        }

        public bool WatchProcesses
        {
            get { return watchProcesses; }
            // Changing this affects only later process events; lines already logged stay.
            set { SetProperty(ref watchProcesses, value); }
        }

        protected override void GameManagerClientOnChildStartedEvent(object sender, ChildStartedEventArgs e)
        {
            base.GameManagerClientOnChildStartedEvent(sender, e);
            // The base handler runs first in every override, so any base-class processing happens
            // before the log entry. ChildStartPathPid is logged through its string form.
            AddLogData(new LogData($"ChildStarted: {e.ChildStartPathPid}"));
        }

        protected override void GameManagerClientOnGameFoundEvent(object sender, GameSignatureEventArgs e)
        {
            base.GameManagerClientOnGameFoundEvent(sender, e);
            // Game lines share the pattern "DisplayName - EntryGUID - LaunchExe". For a game named
            // Alpha launched by alpha.exe, the line reads "GameFound: Alpha - " then its GUID,
            // then " - alpha.exe".
            AddLogData(new LogData($"GameFound: {e.GameSignature.DisplayName} - {e.GameSignature.EntryGUID} - {e.GameSignature.LaunchExe}"));
        }

        protected override void GameManagerClientOnGameManagerServiceStartedEvent(object sender, EventArgs e)
        {
            base.GameManagerClientOnGameManagerServiceStartedEvent(sender, e);
            // Service lifecycle events are logged by event name only; their arguments are not
            // read.
            AddLogData(new LogData("ServiceStarted"));
        }

        protected override void GameManagerClientOnGameManagerServiceStoppedEvent(object sender, EventArgs e)
        {
            base.GameManagerClientOnGameManagerServiceStoppedEvent(sender, e);
            AddLogData(new LogData("ServiceStopped"));
        }

        protected override void GameManagerClientOnGameScanFinishedEvent(object sender, 
                                                                         ScannedGameSignatureListEventArgs e)
        {
            base.GameManagerClientOnGameScanFinishedEvent(sender, e);
            // Shows ScanCompleted in parentheses and the number of signatures found. For example,
            // "GameScanFinished (True): Found 12 games" appears when ScanCompleted is true and
            // twelve signatures came back.
            AddLogData(new LogData($"GameScanFinished ({e.ScanCompleted}): Found {e.GameSignatures.Count} games"));
        }

        protected override void GameManagerClientOnGameSettingsListUpdatedEvent(object sender, 
                                                                                GameSettingsListWithUserIdEventArgs e)
        {
            base.GameManagerClientOnGameSettingsListUpdatedEvent(sender, e);
            // GameSettings is rendered by its ToString, so the line shows whatever that type's
            // string form gives.
            AddLogData(new LogData($"GameSettingsListUpdated ({e.UserId}): {e.GameSettings}"));
        }

        protected override void GameManagerClientOnGameStartedEvent(object sender, GameSignatureEventArgs e)
        {
            base.GameManagerClientOnGameStartedEvent(sender, e);
            AddLogData(new LogData($"GameStarted: {e.GameSignature.DisplayName} - {e.GameSignature.EntryGUID} - {e.GameSignature.LaunchExe}"));
        }

        protected override void GameManagerClientOnGameStartedWithPidEvent(object sender, GameSignatureWithPidEventArgs e)
        {
            base.GameManagerClientOnGameStartedWithPidEvent(sender, e);
            // Adds the PID before the usual game fields. With Pid 4321, the line starts
            // "GameStartedWithPid (PID = 4321): " followed by the name, GUID and executable.
            AddLogData(new LogData($"GameStartedWithPid (PID = {e.GameSignatureWithPid.Pid}): {e.GameSignatureWithPid.Signature.DisplayName} " + 
                                    $"- {e.GameSignatureWithPid.Signature.EntryGUID} - {e.GameSignatureWithPid.Signature.LaunchExe}"));
        }

        protected override void GameManagerClientOnGameStoppedEvent(object sender, GameSignatureEventArgs e)
        {
            base.GameManagerClientOnGameStoppedEvent(sender, e);
            AddLogData(new LogData($"GameStopped: {e.GameSignature.DisplayName} - {e.GameSignature.EntryGUID} - {e.GameSignature.LaunchExe}"));
        }

        protected override void GameManagerClientOnGameStoppedWithPidEvent(object sender, GameSignatureWithPidEventArgs e)
        {
            base.GameManagerClientOnGameStoppedWithPidEvent(sender, e);
            AddLogData(new LogData($"GameStoppedWithPid (PID = {e.GameSignatureWithPid.Pid}): {e.GameSignatureWithPid.Signature.DisplayName} " + 
                                    $"- {e.GameSignatureWithPid.Signature.EntryGUID} - {e.GameSignatureWithPid.Signature.LaunchExe}"));
        }

        protected override void GameManagerClientOnGameStoppedWithDurationEvent(object sender,
                                                                                GameSignatureWithDurationEventArgs e)
        {
            base.GameManagerClientOnGameStoppedWithDurationEvent(sender, e);
            // Duration appears through its default string form, ahead of the game fields.
            AddLogData(new LogData($"GameStoppedWithDuration (duration = {e.GameSignatureWithDuration.Duration}): {e.GameSignatureWithDuration.Signature.DisplayName} " +
                                    $"- {e.GameSignatureWithDuration.Signature.EntryGUID} - {e.GameSignatureWithDuration.Signature.LaunchExe}"));
        }

        protected override void GameManagerClientOnLeagueOfLegendsLauncherStartedEvent(object sender,
                                                                                       GameSignatureWithPathEventArgs e)
        {
            base.GameManagerClientOnLeagueOfLegendsLauncherStartedEvent(sender, e);
            // Launcher lines put the path before the signature fields, giving "Path - DisplayName
            // - EntryGUID - LaunchExe".
            AddLogData(new LogData($"LeagueOfLegendsLauncherStarted: {e.GameSignatureWithPath.Path} - {e.GameSignatureWithPath.Signature.DisplayName} " + 
                                    $"- {e.GameSignatureWithPath.Signature.EntryGUID} - {e.GameSignatureWithPath.Signature.LaunchExe}"));
        }

        protected override void GameManagerClientOnLeagueOfLegendsLauncherStoppedEvent(object sender,
                                                                                       GameSignatureWithPathEventArgs e)
        {
            base.GameManagerClientOnLeagueOfLegendsLauncherStoppedEvent(sender, e);
            AddLogData(new LogData($"LeagueOfLegendsLauncherStopped: {e.GameSignatureWithPath.Path} - {e.GameSignatureWithPath.Signature.DisplayName} " + 
                                    $"- {e.GameSignatureWithPath.Signature.EntryGUID} - {e.GameSignatureWithPath.Signature.LaunchExe}"));
        }

        protected override void GameManagerClientOnLeagueOfLegendsStartedEvent(object sender,
                                                                               GameSignatureWithPidEventArgs e)
        {
            base.GameManagerClientOnLeagueOfLegendsStartedEvent(sender, e);
            AddLogData(new LogData($"LeagueOfLegendsStarted (PID = {e.GameSignatureWithPid.Pid}): {e.GameSignatureWithPid.Signature.DisplayName} " + 
                                    $"- {e.GameSignatureWithPid.Signature.EntryGUID} - {e.GameSignatureWithPid.Signature.LaunchExe}"));
        }

        protected override void GameManagerClientOnLeagueOfLegendsStoppedEvent(object sender,
                                                                               GameSignatureWithPidEventArgs e)
        {
            base.GameManagerClientOnLeagueOfLegendsStoppedEvent(sender, e);
            AddLogData(new LogData($"LeagueOfLegendsStopped (PID = {e.GameSignatureWithPid.Pid}): {e.GameSignatureWithPid.Signature.DisplayName} " + 
                                    $"- {e.GameSignatureWithPid.Signature.EntryGUID} - {e.GameSignatureWithPid.Signature.LaunchExe}"));
        }

        protected override void GameManagerClientOnLocalGameListXmlUpdatedEvent(object sender, 
                                                                                GameSignatureListEventArgs e)
        {
            base.GameManagerClientOnLocalGameListXmlUpdatedEvent(sender, e);
            // Only the count is logged, not the signatures themselves.
            AddLogData(new LogData($"LocalGameListXmlUpdated: {e.GameSignatures.Count} games"));
        }

        protected override void GameManagerClientOnLocalGameSignatureUpdatedEvent(object sender,
                                                                                   GameSignatureUpdatedEventArgs e)
        {
            base.GameManagerClientOnLocalGameSignatureUpdatedEvent(sender, e);
            // Each event logs one line naming the game and the property reported as changed.
            AddLogData(new LogData($"LocalGameSignatureUpdated: Game = {e.GameSignature.DisplayName} - {e.GameSignature.EntryGUID}, Property = {e.PropertyName}"));
        }

        protected override void GameManagerClientOnMasterGameListXmlUpdateEvent(object sender,
                                                                                GameListPathEventArgs e)
        {
            base.GameManagerClientOnMasterGameListXmlUpdateEvent(sender, e);
            // Logs the list path exactly as the event supplies it.
            AddLogData(new LogData($"MasterGameListXmlUpdate: {e.GameListPath}"));
        }

        protected override void GameManagerClientOnMessageEvent(object sender, MessageEventArgs e)
        {
            base.GameManagerClientOnMessageEvent(sender, e);
            // The message text is logged as is, with no event-name prefix, so it reads like a
            // status message.
            AddLogData(new LogData(e.Message));
        }

        protected override void GameManagerClientOnNotifyMglDownloadStatusEvent(object sender,
                                                                                EgidDownloadNotifyStatusEventArgs e)
        {
            base.GameManagerClientOnNotifyMglDownloadStatusEvent(sender, e);
            // Both fields are always printed; an empty or null ErrorMessage leaves a trailing " -
            // ".
            AddLogData(new LogData($"MglDownloadStatus: {e.Status} - {e.ErrorMessage}"));
        }

        protected override void GameManagerClientOnProcessStartedEvent(object sender, ProcessInfoEventArgs e)
        {
            base.GameManagerClientOnProcessStartedEvent(sender, e);
            // With WatchProcesses false, the base handler still runs but nothing is logged; the
            // same check guards ProcessStopped.
            if (WatchProcesses)
            {
                AddLogData(new LogData($"ProcessStarted: {e.ProcessInfo}"));
            }
        }

        protected override void GameManagerClientOnProcessStoppedEvent(object sender, ProcessInfoEventArgs e)
        {
            base.GameManagerClientOnProcessStoppedEvent(sender, e);
            if (WatchProcesses)
            {
                AddLogData(new LogData($"ProcessStopped: {e.ProcessInfo}"));
            }
        }

        protected override void GameManagerClientOnServiceConnectedEvent(object sender, EventArgs e)
        {
            base.GameManagerClientOnServiceConnectedEvent(sender, e);
            AddLogData(new LogData("ServiceConnected"));
        }

        protected override void GameManagerClientOnServiceDisconnectedEvent(object sender, Exception e)
        {
            base.GameManagerClientOnServiceDisconnectedEvent(sender, e);
            // The exception passed with the disconnect is not included; only the event name is
            // logged. Reconnected's string argument is likewise left out.
            AddLogData(new LogData("ServiceDisconnected"));
        }

        protected override void GameManagerClientOnServiceReconnectedEvent(object sender, string e)
        {
            base.GameManagerClientOnServiceReconnectedEvent(sender, e);
            AddLogData(new LogData("ServiceReconnected"));
        }

        protected override void GameManagerClientOnServiceSettingsUpdatedEvent(object sender,
                                                                               ServiceSettingsUpdatedEventArgs e)
        {
            base.GameManagerClientOnServiceSettingsUpdatedEvent(sender, e);
            AddLogData(new LogData($"ServiceSettingsUpdated: {e.ServiceSettings}"));
        }

        protected override void GameManagerClientOnUserGameListXmlUpdatedEvent(object sender,
                                                                               GameSignatureListWithUserIdEventArgs e)
        {
            base.GameManagerClientOnUserGameListXmlUpdatedEvent(sender, e);
            AddLogData(new LogData($"UserGameListXmlUpdated: {e.GameSignatures.Count} games"));
        }

        protected override void GameManagerClientOnUserGameSignatureUpdatedEvent(object sender,
                                                                                 GameSignatureUpdatedEventArgs e)
        {
            base.GameManagerClientOnUserGameSignatureUpdatedEvent(sender, e);
            AddLogData(new LogData($"UserGameSignatureUpdated: Game = {e.GameSignature.DisplayName} - {e.GameSignature.EntryGUID}, Property = {e.PropertyName}"));
        }

        protected override void GameManagerClientOnScanningFinishedEvent(object sender,
                                                                         GameScanningEventArgs e)
        {
            base.GameManagerClientOnScanningFinishedEvent(sender, e);
            // The scanning start and finish lines ignore their GameScanningEventArgs.
            AddLogData(new LogData("Game scanning Finished"));
        }

        protected override void GameManagerClientOnScanningStartedEvent(object sender,
                                                                        GameScanningEventArgs e)
        {
            base.GameManagerClientOnScanningStartedEvent(sender, e);
            AddLogData(new LogData("Game scanning started"));
        }

        private void ClearLogs()
        {
            // Taking the lock keeps a clear from interleaving with an add on another thread and
            // lets the binding engine see a consistent collection.
            lock (syncLock)
            {
                logData.Clear();
            }
        }

        /// <summary>
        /// Adds a line under the registered lock, since service events add from other threads.
        /// </summary>
        private void AddLogData(LogData data)
        {
            lock (syncLock)
            {
                logData.Add(data);
            }
        }

        private void InitializeCommands()
        {
            CommandClearLogs = new DelegateCommand(ClearLogs);
        }

        private void OnStatusMessageEventHandler(string message)
        {
            // Each status message becomes one log line, with no prefix.
            AddLogData(new LogData(message));
        }
    }
}
