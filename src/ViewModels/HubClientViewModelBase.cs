/*
 * A base for view models that mirror the shared resources' game manager client and react to its
 * events. The constructor takes the current client and listens for later replacements on the
 * shared resources. Each replacement goes through the GameManagerClient setter, which detaches the
 * 30 handlers from the old client and attaches them to the new one. Derived classes receive events
 * by overriding the matching empty virtual methods. Status text goes out through the Prism
 * StatusMessageEvent fetched once from the event aggregator.
 */
using System;
using System.ComponentModel;
using log4net;
using Prism.Events;
using Prism.Mvvm;
using Ixtelin.GameManagerClientLib;
using Ixtelin.GameScannerCommon;
using GameManagerTestAppCore.Events;
using GameManagerTestAppCore.Models;

namespace GameManagerTestAppCore.ViewModels
{
    public abstract class HubClientViewModelBase : BindableBase
    {
        /// <summary>
        /// Backing field that the subscribe and unsubscribe helpers read directly, so its value at
        /// the moment each runs decides which client gains or loses the handlers.
        /// </summary>
        private IGameManagerClient gameManagerClient;

        /// <summary>
        /// The shared resources argument is dereferenced without a check, so a null one throws
        /// here.
        /// </summary>
        protected HubClientViewModelBase(ISharedResources sharedResources, IEventAggregator eventAggregator)
        {
            SharedResources = sharedResources;
            // Goes through the property setter, not the field, so the initial client gets its
            // handlers; a null client is stored and nothing is attached.
            GameManagerClient = sharedResources.GameManagerClient;
            StatusMessageEvent = eventAggregator.GetEvent<StatusMessageEvent>();
            // This subscription is never removed, so the shared resources hold a reference to this
            // view model for as long as they live.
            sharedResources.PropertyChanged += SharedResourcesOnPropertyChanged;
        }

        /// <summary>
        /// Setting a client, even the same instance again, always detaches before attaching, so
        /// each handler is attached to at most one client and only once.
        /// </summary>
        public IGameManagerClient GameManagerClient
        {
            get { return gameManagerClient; }
            set
            {
                // Must run before SetProperty replaces the field, otherwise the old client would
                // keep calling into this view model.
                UnsubscribeGmsClientEvents();
                // Raises PropertyChanged only when the reference actually changes; the handler
                // rewiring around it happens either way.
                SetProperty(ref gameManagerClient, value);
                // Runs after the field holds the new value, so it attaches to the new client; for
                // null it does nothing.
                SubscribeGmsClientEvents();
            }
        }

        /// <summary>
        /// Kept for derived classes, which read the shared resources and add their own listeners to
        /// them.
        /// </summary>
        public ISharedResources SharedResources { get; }

        public StatusMessageEvent StatusMessageEvent { get; }

        /// <summary>
        /// Each of these 30 hooks is empty by default, so an event a derived class doesn't override
        /// is received and ignored. The delegates attached to the client bind to the most-derived
        /// override. Because the first client is attached in this base constructor, an override can
        /// run before the derived constructor body has finished, if the client raises an event
        /// then.
        /// </summary>
        protected virtual void GameManagerClientOnChildStartedEvent(object sender, ChildStartedEventArgs e)
        {
        }

        protected virtual void GameManagerClientOnGameFoundEvent(object sender, GameSignatureEventArgs e)
        {
        }

        protected virtual void GameManagerClientOnGameManagerServiceStartedEvent(object sender, EventArgs e)
        {
        }

        protected virtual void GameManagerClientOnGameManagerServiceStoppedEvent(object sender, EventArgs e)
        {
        }

        protected virtual void GameManagerClientOnGameScanFinishedEvent(object sender, ScannedGameSignatureListEventArgs e)
        {
        }

        protected virtual void GameManagerClientOnGameSettingsListUpdatedEvent(object sender, GameSettingsListWithUserIdEventArgs e)
        {
        }

        protected virtual void GameManagerClientOnGameStartedEvent(object sender, GameSignatureEventArgs e)
        {
        }

        protected virtual void GameManagerClientOnGameStartedWithPidEvent(object sender, GameSignatureWithPidEventArgs e)
        {
        }

        protected virtual void GameManagerClientOnGameStoppedEvent(object sender, GameSignatureEventArgs e)
        {
        }

        protected virtual void GameManagerClientOnGameStoppedWithPidEvent(object sender, GameSignatureWithPidEventArgs e)
        {
        }

        protected virtual void GameManagerClientOnGameStoppedWithDurationEvent(object sender, GameSignatureWithDurationEventArgs e)
        {
        }

        protected virtual void GameManagerClientOnLeagueOfLegendsLauncherStartedEvent(object sender, GameSignatureWithPathEventArgs e)
        {
        }

        protected virtual void GameManagerClientOnLeagueOfLegendsLauncherStoppedEvent(object sender, GameSignatureWithPathEventArgs e)
        {
        }

        protected virtual void GameManagerClientOnLeagueOfLegendsStartedEvent(object sender, GameSignatureWithPidEventArgs e)
        {
        }

        protected virtual void GameManagerClientOnLeagueOfLegendsStoppedEvent(object sender, GameSignatureWithPidEventArgs e)
        {
        }

        protected virtual void GameManagerClientOnLocalGameListXmlUpdatedEvent(object sender, GameSignatureListEventArgs e)
        {
        }

        protected virtual void GameManagerClientOnLocalGameSignatureUpdatedEvent(object sender, GameSignatureUpdatedEventArgs e)
        {
        }

        protected virtual void GameManagerClientOnMasterGameListXmlUpdateEvent(object sender, GameListPathEventArgs e)
        {
        }

        protected virtual void GameManagerClientOnMessageEvent(object sender, MessageEventArgs e)
        {
        }

        protected virtual void GameManagerClientOnNotifyMglDownloadStatusEvent(object sender, EgidDownloadNotifyStatusEventArgs e)
        {
        }

        protected virtual void GameManagerClientOnProcessStartedEvent(object sender, ProcessInfoEventArgs e)
        {
        }

        protected virtual void GameManagerClientOnProcessStoppedEvent(object sender, ProcessInfoEventArgs e)
        {
        }

        protected virtual void GameManagerClientOnServiceConnectedEvent(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The disconnect hook receives the exception itself rather than an EventArgs type.
        /// </summary>
        protected virtual void GameManagerClientOnServiceDisconnectedEvent(object sender, Exception e)
        {
        }

        /// <summary>
        /// The reconnect hook receives a plain string argument.
        /// </summary>
        protected virtual void GameManagerClientOnServiceReconnectedEvent(object sender, string e)
        {
        }

        protected virtual void GameManagerClientOnServiceSettingsUpdatedEvent(object sender, ServiceSettingsUpdatedEventArgs e)
        {
        }

        protected virtual void GameManagerClientOnUserGameListXmlUpdatedEvent(object sender, GameSignatureListWithUserIdEventArgs e)
        {
        }

        protected virtual void GameManagerClientOnUserGameSignatureUpdatedEvent(object sender, GameSignatureUpdatedEventArgs e)
        {
        }

        protected virtual void GameManagerClientOnScanningFinishedEvent(object sender, GameScanningEventArgs e)
        {
        }

        protected virtual void GameManagerClientOnScanningStartedEvent(object sender, GameScanningEventArgs e)
        {
        }

        /// <summary>
        /// Reacts only to GameManagerClient; other property names fall through the switch
        /// unhandled.
        /// </summary>
        private void SharedResourcesOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(SharedResources.GameManagerClient):
                    // Runs the full detach-then-attach sequence in the setter, so the old client
                    // stops reaching this view model as soon as the shared resources swap it.
                    GameManagerClient = SharedResources.GameManagerClient;
                    break;
            }
        }

        /// <summary>
        /// The 30 attachments here must match the detachments in UnsubscribeGmsClientEvents one for
        /// one; a new client event needs a virtual hook, a line here and a line there. Calling this
        /// twice without detaching in between would attach each handler twice, which is why only
        /// the property setter calls it.
        /// </summary>
        private void SubscribeGmsClientEvents()
        {
            if (gameManagerClient != null)
            {
                gameManagerClient.ChildStartedEvent += GameManagerClientOnChildStartedEvent;
                gameManagerClient.GameFoundEvent += GameManagerClientOnGameFoundEvent;
                gameManagerClient.GameManagerServiceStartedEvent += GameManagerClientOnGameManagerServiceStartedEvent;
                gameManagerClient.GameManagerServiceStoppedEvent += GameManagerClientOnGameManagerServiceStoppedEvent;
                gameManagerClient.GameScanFinishedEvent += GameManagerClientOnGameScanFinishedEvent;
                gameManagerClient.GameSettingsListUpdatedEvent += GameManagerClientOnGameSettingsListUpdatedEvent;
                gameManagerClient.GameStartedEvent += GameManagerClientOnGameStartedEvent;
                gameManagerClient.GameStartedWithPidEvent += GameManagerClientOnGameStartedWithPidEvent;
                gameManagerClient.GameStoppedEvent += GameManagerClientOnGameStoppedEvent;
                gameManagerClient.GameStoppedWithPidEvent += GameManagerClientOnGameStoppedWithPidEvent;
                gameManagerClient.GameStoppedWithDurationEvent += GameManagerClientOnGameStoppedWithDurationEvent;
                gameManagerClient.LeagueOfLegendsLauncherStartedEvent += GameManagerClientOnLeagueOfLegendsLauncherStartedEvent;
                gameManagerClient.LeagueOfLegendsLauncherStoppedEvent += GameManagerClientOnLeagueOfLegendsLauncherStoppedEvent;
                gameManagerClient.LeagueOfLegendsStartedEvent += GameManagerClientOnLeagueOfLegendsStartedEvent;
                gameManagerClient.LeagueOfLegendsStoppedEvent += GameManagerClientOnLeagueOfLegendsStoppedEvent;
                gameManagerClient.LocalGameListXmlUpdatedEvent += GameManagerClientOnLocalGameListXmlUpdatedEvent;
                gameManagerClient.LocalGameSignatureUpdatedEvent += GameManagerClientOnLocalGameSignatureUpdatedEvent;
                gameManagerClient.MasterGameListXmlUpdateEvent += GameManagerClientOnMasterGameListXmlUpdateEvent;
                gameManagerClient.MessageEvent += GameManagerClientOnMessageEvent;
                gameManagerClient.NotifyMglDownloadStatusEvent += GameManagerClientOnNotifyMglDownloadStatusEvent;
                gameManagerClient.ProcessStartedEvent += GameManagerClientOnProcessStartedEvent;
                gameManagerClient.ProcessStoppedEvent += GameManagerClientOnProcessStoppedEvent;
                gameManagerClient.ServiceConnectedEvent += GameManagerClientOnServiceConnectedEvent;
                gameManagerClient.ServiceDisconnectedEvent += GameManagerClientOnServiceDisconnectedEvent;
                gameManagerClient.ServiceReconnectedEvent += GameManagerClientOnServiceReconnectedEvent;
                gameManagerClient.ServiceSettingsUpdatedEvent += GameManagerClientOnServiceSettingsUpdatedEvent;
                gameManagerClient.UserGameListXmlUpdatedEvent += GameManagerClientOnUserGameListXmlUpdatedEvent;
                gameManagerClient.UserGameSignatureUpdatedEvent += GameManagerClientOnUserGameSignatureUpdatedEvent;
                gameManagerClient.ScanningStartedEvent += GameManagerClientOnScanningStartedEvent;
                gameManagerClient.ScanningFinishedEvent += GameManagerClientOnScanningFinishedEvent;
            }
        }

        /// <summary>
        /// Removal works because a delegate created from the same method on the same instance
        /// compares equal to the one attached; the null check matches the one in
        /// SubscribeGmsClientEvents, so a never-set or cleared client is skipped.
        /// </summary>
        private void UnsubscribeGmsClientEvents()
        {
            if (gameManagerClient != null)
            {
                gameManagerClient.ChildStartedEvent -= GameManagerClientOnChildStartedEvent;
                gameManagerClient.GameFoundEvent -= GameManagerClientOnGameFoundEvent;
                gameManagerClient.GameManagerServiceStartedEvent -= GameManagerClientOnGameManagerServiceStartedEvent;
                gameManagerClient.GameManagerServiceStoppedEvent -= GameManagerClientOnGameManagerServiceStoppedEvent;
                gameManagerClient.GameScanFinishedEvent -= GameManagerClientOnGameScanFinishedEvent;
                gameManagerClient.GameSettingsListUpdatedEvent -= GameManagerClientOnGameSettingsListUpdatedEvent;
                gameManagerClient.GameStartedEvent -= GameManagerClientOnGameStartedEvent;
                gameManagerClient.GameStartedWithPidEvent -= GameManagerClientOnGameStartedWithPidEvent;
                gameManagerClient.GameStoppedEvent -= GameManagerClientOnGameStoppedEvent;
                gameManagerClient.GameStoppedWithPidEvent -= GameManagerClientOnGameStoppedWithPidEvent;
                gameManagerClient.GameStoppedWithDurationEvent -= GameManagerClientOnGameStoppedWithDurationEvent;
                gameManagerClient.LeagueOfLegendsLauncherStartedEvent -= GameManagerClientOnLeagueOfLegendsLauncherStartedEvent;
                gameManagerClient.LeagueOfLegendsLauncherStoppedEvent -= GameManagerClientOnLeagueOfLegendsLauncherStoppedEvent;
                gameManagerClient.LeagueOfLegendsStartedEvent -= GameManagerClientOnLeagueOfLegendsStartedEvent;
                gameManagerClient.LeagueOfLegendsStoppedEvent -= GameManagerClientOnLeagueOfLegendsStoppedEvent;
                gameManagerClient.LocalGameListXmlUpdatedEvent -= GameManagerClientOnLocalGameListXmlUpdatedEvent;
                gameManagerClient.LocalGameSignatureUpdatedEvent -= GameManagerClientOnLocalGameSignatureUpdatedEvent;
                gameManagerClient.MasterGameListXmlUpdateEvent -= GameManagerClientOnMasterGameListXmlUpdateEvent;
                gameManagerClient.MessageEvent -= GameManagerClientOnMessageEvent;
                gameManagerClient.NotifyMglDownloadStatusEvent -= GameManagerClientOnNotifyMglDownloadStatusEvent;
                gameManagerClient.ProcessStartedEvent -= GameManagerClientOnProcessStartedEvent;
                gameManagerClient.ProcessStoppedEvent -= GameManagerClientOnProcessStoppedEvent;
                gameManagerClient.ServiceConnectedEvent -= GameManagerClientOnServiceConnectedEvent;
                gameManagerClient.ServiceDisconnectedEvent -= GameManagerClientOnServiceDisconnectedEvent;
                gameManagerClient.ServiceReconnectedEvent -= GameManagerClientOnServiceReconnectedEvent;
                gameManagerClient.ServiceSettingsUpdatedEvent -= GameManagerClientOnServiceSettingsUpdatedEvent;
                gameManagerClient.UserGameListXmlUpdatedEvent -= GameManagerClientOnUserGameListXmlUpdatedEvent;
                gameManagerClient.UserGameSignatureUpdatedEvent -= GameManagerClientOnUserGameSignatureUpdatedEvent;
                gameManagerClient.ScanningStartedEvent -= GameManagerClientOnScanningStartedEvent;
                gameManagerClient.ScanningFinishedEvent -= GameManagerClientOnScanningFinishedEvent;
            }
        }
    }
}
