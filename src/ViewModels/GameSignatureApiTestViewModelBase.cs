/*
 * Defines an abstract Prism view model whose commands call a game manager client one request at a
 * time and report each step as text through StatusMessageEvent. The constructor stores the
 * injected helpers and then builds every command in InitializeCommands. Each command's can-execute
 * check reads GameManagerClient and, for most commands, SelectedSignature, and Prism re-queries it
 * whenever those properties report a change. Most handlers wrap a GameSignature in a GameInfo,
 * await the client, and publish the request, then the returned value or the exception message. The
 * Test* handlers toggle one attribute, read it back and then set it back, while SaveGameSignature
 * and the import path work on local copies: one is validated and serialized to XML, the other is
 * appended to the shared master game list and its guid set.
 */
using Prism.Commands;
using Prism.Events;
using System;
using System.Collections.Generic;
using Prism.Services.Dialogs;
using System.Linq;
using Ixtelin.GameManagerClientLib;
using Ixtelin.GameScannerCommon;
using Ixtelin.GameScannerCommon.Common;
namespace GameManagerTestAppCore.ViewModels
{
    /// <summary>
    /// Subclasses must supply RemoveGameSignature. The client, the selected signature, the shared
    /// resources and the status event are reached through members this class does not declare, so
    /// they come from GameListFilterableViewModelBase or its own bases. Callers reach all behaviour
    /// through the public DelegateCommand properties.
    /// </summary>
    public abstract class GameSignatureApiTestViewModelBase : GameListFilterableViewModelBase
    {
        private readonly IDialogService dialogService;
        /// <summary>
        /// Supplies the components that CheckGameSignatureSettings tests one by one for the Steam
        /// path rules and the LaunchHelper rule.
        /// </summary>
        private readonly IGameSignatureHelper gameSignatureHelper;
        /// <summary>
        /// Its XmlSerializer writes saved signature copies to the file path that SaveGameSignature
        /// receives in Item2.
        /// </summary>
        private readonly ISerializers serializers;

        /// <summary>
        /// The fields are assigned before InitializeCommands runs, so every handler bound there
        /// finds them set by the time any command can execute.
        /// </summary>
        public GameSignatureApiTestViewModelBase(GameManagerTestAppCore.Models.ISharedResources sharedResources, IEventAggregator eventAggregator, ISerializers serializers, IGameSignatureHelper gameSignatureHelper, IDialogService dialogService) : base(sharedResources, eventAggregator)
        {
            this.serializers = serializers;
            this.gameSignatureHelper = gameSignatureHelper;
            this.dialogService = dialogService;
            // The view binds to these commands, so they have to exist once construction ends.
            // Their private setters mean nothing outside this class can replace them, and
            // InitializeCommands is the only place that assigns them.
            this.InitializeCommands();
        }

        /// <summary>
        /// Bound to CommandRemoveGameSignature, which is enabled only while a client and a selected
        /// signature both exist. How removal happens is left entirely to the derived class.
        /// </summary>
        protected abstract void RemoveGameSignature(GameSignature gameSignature);

        /// <summary>
        /// The parameter is the signature to act on. Like most GameSignature commands here, it is
        /// enabled only while GameManagerClient and SelectedSignature are both non-null.
        /// </summary>
        public DelegateCommand<GameSignature> CommandDisableOverlayState { get; private set; }

        public DelegateCommand<GameSignature> CommandDownloadGameInfo { get; private set; }

        public DelegateCommand<GameSignature> CommandEnableOverlayState { get; private set; }

        /// <summary>
        /// Takes a path string instead of a signature. Unlike the signature commands, it needs only
        /// a client, so it works with nothing selected.
        /// </summary>
        public DelegateCommand<string> CommandGetDefaultColorFromExe { get; private set; }

        public DelegateCommand<GameSignature> CommandGetDefaultColorFromGameSignature { get; private set; }

        public DelegateCommand<string> CommandGetDefaultColorFromImagePath { get; private set; }

        public DelegateCommand<string> CommandGetDefaultColorFromUrl { get; private set; }

        public DelegateCommand<GameSignature> CommandGetGameColor { get; private set; }

        public DelegateCommand<GameSignature> CommandGetHiddenState { get; private set; }

        public DelegateCommand<GameSignature> CommandGetInteractTime { get; private set; }

        public DelegateCommand<GameSignature> CommandGetLastPlayedGame { get; private set; }

        public DelegateCommand<GameSignature> CommandGetOverlayState { get; private set; }

        /// <summary>
        /// The parameter is the number of entries to request. A null value is sent to the client as
        /// 0.
        /// </summary>
        public DelegateCommand<int?> CommandGetRecentPlayedGames { get; private set; }

        public DelegateCommand<GameSignature> CommandGetTotalUserPlayTime { get; private set; }

        public DelegateCommand<GameSignature> CommandGetUserLastInteractTime { get; private set; }

        public DelegateCommand<GameSignature> CommandGetUserLaunchParameters { get; private set; }

        public DelegateCommand<GameSignature> CommandGetUserTotalGameplayCount { get; private set; }

        public DelegateCommand<GameSignature> CommandGetWorkingDirectory { get; private set; }

        /// <summary>
        /// Imports the signature under its own EntryGUID. A guid that is already recorded in the
        /// shared guid set is refused.
        /// </summary>
        public DelegateCommand<GameSignature> CommandImportGameSignatureToMgl { get; private set; }

        public DelegateCommand<GameSignature> CommandLaunchGame { get; private set; }

        public DelegateCommand<GameSignature> CommandRemoveGameSignature { get; private set; }

        /// <summary>
        /// Item1 supplies the name shown in the first message and Item2 is the destination file
        /// path. The content that is written comes from SelectedSignature, not from Item1.
        /// </summary>
        public DelegateCommand<Tuple<GameSignature, string>> CommandSaveGameSignature { get; private set; }

        /// <summary>
        /// Item2 is the color string passed to the client. A null or empty value is rejected before
        /// any call is made.
        /// </summary>
        public DelegateCommand<Tuple<GameSignature, string>> CommandSetGameColor { get; private set; }

        public DelegateCommand<GameSignature> CommandSetHiddenStateFalse { get; private set; }

        public DelegateCommand<GameSignature> CommandSetHiddenStateTrue { get; private set; }

        /// <summary>
        /// Item2 is the launch parameter text. It must be non-empty, or the handler stops after
        /// publishing an error line.
        /// </summary>
        public DelegateCommand<Tuple<GameSignature, string>> CommandSetUserLaunchParameters { get; private set; }

        public DelegateCommand<Tuple<GameSignature, string>> CommandSetWorkingDirectory { get; private set; }

        /// <summary>
        /// The five Test* commands each run a round trip against the client: read the attribute,
        /// change it, read it back, restore it, and read it once more.
        /// </summary>
        public DelegateCommand<GameSignature> CommandTestAlias { get; private set; }

        public DelegateCommand<GameSignature> CommandTestFavoriteState { get; private set; }

        public DelegateCommand<GameSignature> CommandTestHiddenState { get; private set; }

        public DelegateCommand<GameSignature> CommandTestHWBoostState { get; private set; }

        public DelegateCommand<GameSignature> CommandTestOverlayState { get; private set; }

        /// <summary>
        /// Item2 is the icon path given to the client. It must be non-empty, or no call is made.
        /// </summary>
        public DelegateCommand<Tuple<GameSignature, string>> CommandUpdateDisplayIcon { get; private set; }

        /// <summary>
        /// Runs every rule even after one has failed, so a single save attempt publishes all
        /// problems at once. Returns true if at least one rule fired, and SaveGameSignature treats
        /// true as the reason not to write. A signature with none of these fields set passes,
        /// because each rule first requires its field to be non-empty.
        /// </summary>
        private bool CheckGameSignatureSettings(GameSignature g)
        {
            // Starts false and is only ever set to true, so one failing rule is enough to make the
            // final result true.
            bool result = false;
            // Fires only when GameInfoRIG is exactly the compared literal and
            // OverlayTrackingOption01 is null or empty. Any other GameInfoRIG value, including one
            // with extra spaces, skips the rule.
            if (!string.IsNullOrEmpty(g.GameInfoRIG) && g.GameInfoRIG.Equals("65536") && string.IsNullOrEmpty(g.OverlayTrackingOption01))
            {
                this.StatusMessageEvent.Publish("ERROR: Anti-Cheat GameInfoRIG was set, but no OverlayTrackingInfo01");
                result = true;
            }
            // For Steam sources, each component the helper returns for DefaultFolderExe32 must
            // begin with the \SteamApps\common\ prefix, compared ignoring case. A single component
            // without the prefix fails the rule. An empty component sequence passes, because Any
            // finds nothing to reject.
            if ((g.SourceEx == GameSignature.GameSourceEx.E_GAMESOURCEEX_STEAM) && !string.IsNullOrEmpty(g.DefaultFolderExe32) && this.gameSignatureHelper.GetComponents(g.DefaultFolderExe32).Any(d => !d.StartsWith(@"\SteamApps\common\", StringComparison.CurrentCultureIgnoreCase)))
            {
                this.StatusMessageEvent.Publish("ERROR: Steam game with DefaultFolderExe32 that doesn't start with \"\\SteamApps\\Common\"");
                result = true;
            }
            // Applies the same Steam prefix rule to DefaultFolderExe. It has its own message, so a
            // failure in either field can be told apart from the other.
            if ((g.SourceEx == GameSignature.GameSourceEx.E_GAMESOURCEEX_STEAM) && !string.IsNullOrEmpty(g.DefaultFolderExe) && this.gameSignatureHelper.GetComponents(g.DefaultFolderExe).Any(d => !d.StartsWith(@"\SteamApps\common\", StringComparison.CurrentCultureIgnoreCase)))
            {
                this.StatusMessageEvent.Publish("ERROR: Steam game with DefaultFolderExe that doesn't start with \"\\SteamApps\\Common\"");
                result = true;
            }
            // Lower-casing before Contains makes the match case-insensitive, so a path holding
            // "GOG Games" in any casing fails. The phrase can sit anywhere in the path, not only
            // at its start.
            if ((g.SourceEx == GameSignature.GameSourceEx.E_GAMESOURCEEX_GOG) && (!string.IsNullOrEmpty(g.DefaultFolderExe) && g.DefaultFolderExe.ToLower().Contains("gog games")))
            {
                this.StatusMessageEvent.Publish("ERROR: DefaultFolderExe shouldn't contain \"GOG Games\"");
                result = true;
            }
            // Uses the same lower-cased substring test for Uplay sources. A DefaultFolderExe that
            // merely contains the launcher folder name in the middle of the path is still
            // reported.
            if ((g.SourceEx == GameSignature.GameSourceEx.E_GAMESOURCEEX_UPLAY) && (!string.IsNullOrEmpty(g.DefaultFolderExe) && g.DefaultFolderExe.ToLower().Contains("ubisoft game launcher")))
            {
                this.StatusMessageEvent.Publish("ERROR: DefaultFolderExe shouldn't contain \"Ubisoft Game Launcher\"");
                result = true;
            }
            // RunningExe
            if ((g.SourceEx == GameSignature.GameSourceEx.E_GAMESOURCEEX_GOG) && (!string.IsNullOrEmpty(g.RunningExe) && g.RunningExe.ToLower().Contains("gog games")))
            {
                // Mirrors the DefaultFolderExe GOG rule for RunningExe, so both executable fields
                // are held to the same constraint.
                this.StatusMessageEvent.Publish("ERROR: RunningExe shouldn't contain \"GOG Games\"");
                result = true;
            }
            // Applies the Steam prefix rule to RunningExe, checked component by component through
            // the helper just as for the two DefaultFolderExe fields.
            if ((g.SourceEx == GameSignature.GameSourceEx.E_GAMESOURCEEX_STEAM) && (!string.IsNullOrEmpty(g.RunningExe) && this.gameSignatureHelper.GetComponents(g.RunningExe).Any(d => !d.StartsWith(@"\SteamApps\common\", StringComparison.CurrentCultureIgnoreCase))))
            {
                this.StatusMessageEvent.Publish("ERROR: Steam game with RunningExe that doesn't start with \"\\SteamApps\\Common\"");
                result = true;
            }
            // Applies the Uplay substring rule to RunningExe, matched case-insensitively through
            // ToLower.
            if ((g.SourceEx == GameSignature.GameSourceEx.E_GAMESOURCEEX_UPLAY) && (!string.IsNullOrEmpty(g.RunningExe) && g.RunningExe.ToLower().Contains("ubisoft game launcher")))
            {
                this.StatusMessageEvent.Publish("ERROR: RunningExe shouldn't contain \"Ubisoft Game Launcher\"");
                result = true;
            }
            // RegistryKey
            if (!string.IsNullOrEmpty(g.RegistryKey) && g.RegistryKey.ToUpper().Contains("HKEY_USERS"))
            {
                // Upper-casing makes this test case-insensitive. A key beginning with HKEY_USERS
                // also fails the next rule, because it starts with neither allowed hive, so such a
                // key produces two ERROR lines.
                this.StatusMessageEvent.Publish("ERROR: RegistryKey should be \"HKEY_CURRENT_USER\" and not \"HKEY_USERS\"");
                result = true;
            }
            // These StartsWith calls use the default culture-sensitive, case-sensitive comparison.
            // A key written as "hkey_current_user\..." is therefore reported here, even though the
            // hive named matches.
            if (!string.IsNullOrEmpty(g.RegistryKey) && !g.RegistryKey.StartsWith("HKEY_LOCAL_MACHINE") && !g.RegistryKey.StartsWith("HKEY_CURRENT_USER"))
            {
                this.StatusMessageEvent.Publish("ERROR: RegistryKey should be start with \"HKEY_CURRENT_USER\" or \"HKEY_LOCAL_MACHINE\"");
                result = true;
            }
            // A path passes only when it starts with "%" or "C:\", compared ignoring case. For
            // example, "%ProgramFiles%\Game" and "c:\game" pass, while "D:\Game" and "Game\bin"
            // fail.
            if (!string.IsNullOrEmpty(g.DefaultFolder) && (!g.DefaultFolder.StartsWith("%", StringComparison.CurrentCultureIgnoreCase) && !g.DefaultFolder.StartsWith(@"C:\", StringComparison.CurrentCultureIgnoreCase)))
            {
                this.StatusMessageEvent.Publish("ERROR: DefaultFolder path needs to be a full path");
                result = true;
            }
            // Applies the same full-path rule to DefaultFolder32, with the same two allowed
            // prefixes.
            if (!string.IsNullOrEmpty(g.DefaultFolder32) && (!g.DefaultFolder32.StartsWith("%", StringComparison.CurrentCultureIgnoreCase) && !g.DefaultFolder32.StartsWith(@"C:\", StringComparison.CurrentCultureIgnoreCase)))
            {
                this.StatusMessageEvent.Publish("ERROR: DefaultFolder32 path needs to be a full path");
                result = true;
            }
            // Every component the helper returns for LaunchHelper must pass the "%" or "C:\"
            // prefix test. One failing component is enough to report the error.
            if (!string.IsNullOrEmpty(g.LaunchHelper) && this.gameSignatureHelper.GetComponents(g.LaunchHelper).Any(gs => !gs.StartsWith("%", StringComparison.CurrentCultureIgnoreCase) && !gs.StartsWith(@"C:\", StringComparison.CurrentCultureIgnoreCase)))
            {
                this.StatusMessageEvent.Publish("ERROR: LaunchHelper path needs to be a full path");
                result = true;
            }
            // Contains on the upper-cased key catches the segment at any position and in any
            // casing. A key with this segment can fire alongside the hive rules above, adding
            // another ERROR line.
            if (!string.IsNullOrEmpty(g.RegistryKey) && g.RegistryKey.ToUpper().Contains("WOW6432NODE"))
            {
                this.StatusMessageEvent.Publish("ERROR: RegistryKey should be start not have \"WOW6432Node\"");
                result = true;
            }
            // True means at least one ERROR line was published for this signature during this
            // call.
            return result;
        }

        /// <summary>
        /// Converts the signature to a GameInfo, asks the client to turn the overlay off, and
        /// publishes the returned error code. As an async void command handler it has to catch
        /// everything itself, because an exception escaping it would not return to the command that
        /// invoked it. A null signature throws inside the try while the first message is built, and
        /// is reported like any other failure.
        /// </summary>
        private async void DisableOverlayState(GameSignature gameSignature)
        {
            try
            {
                this.StatusMessageEvent.Publish($"Calling DisableOverlayState: {gameSignature.DisplayName} - {gameSignature.EntryGUID}");
                GameScannerErrorCode result = await this.GameManagerClient.SetOverlayStateAsync(new GameInfo(gameSignature), false);
                this.StatusMessageEvent.Publish($"Returned: {result}");
            }
            catch (Exception e)
            {
                this.StatusMessageEvent.Publish("Calling DisableOverlayState threw an exception: " + e.Message);
            }
        }

        /// <summary>
        /// Adds a fresh copy of the signature to the shared master game list under entryGuid. It
        /// also records the guid in MasterGameListGuids, so later imports of the same guid are
        /// refused. The list and the guid set are updated together, which keeps the duplicate check
        /// in step with the list contents.
        /// </summary>
        private void DoGameSignatureImport(GameSignature gameSignature, Guid entryGuid)
        {
            // Both conditions must hold. When MasterGameList is null, the else branch runs and
            // publishes the same already-in-the-MGL message used for duplicates.
            if (this.SharedResources.MasterGameList != null && !this.SharedResources.MasterGameListGuids.Contains(entryGuid))
            {
                this.StatusMessageEvent.Publish("Adding " + gameSignature.DisplayName + " to MGL");
                // A new instance receives only what CopyGameSignatureSettingsForMgl transfers. The
                // caller's own signature object is not the one placed in the list.
                GameSignature gs = new GameSignature();
                gs.CopyGameSignatureSettingsForMgl(gameSignature);
                // The guid is assigned after the copy, so the supplied entryGuid is the value
                // stored, whatever the copy brought over.
                gs.EntryGUID = entryGuid;
                // These three fields are set after the copy. Every imported entry therefore gets
                // the same values regardless of what the source signature held.
                gs.OverlayDefault = GameSignature.OverlayDefaultSetting.era_EnabledByDefault;
                gs.OverlayEnabled = "0";
                gs.IncludeInMgl = "1";
                this.SharedResources.MasterGameList.Add(gs);
                // Recording the guid here is what the Contains check above relies on to reject a
                // second import of the same entry.
                this.SharedResources.MasterGameListGuids.Add(entryGuid);
            }
            else
            {
                this.StatusMessageEvent.Publish("Adding " + gameSignature.DisplayName + " to MGL failed: it is already in the MGL");
            }
        }

        /// <summary>
        /// Follows the same flow as DisableOverlayState, but passes true to SetOverlayStateAsync.
        /// The returned GameScannerErrorCode is published as its enum name.
        /// </summary>
        private async void EnableOverlayState(GameSignature gameSignature)
        {
            try
            {
                this.StatusMessageEvent.Publish($"Calling EnableOverlayState: {gameSignature.DisplayName} - {gameSignature.EntryGUID}");
                GameScannerErrorCode result = await this.GameManagerClient.SetOverlayStateAsync(new GameInfo(gameSignature), true);
                this.StatusMessageEvent.Publish($"Returned: {result}");
            }
            catch (Exception e)
            {
                this.StatusMessageEvent.Publish("Calling EnableOverlayState threw an exception: " + e.Message);
            }
        }

        /// <summary>
        /// Publishes the request first, then stops on a null or empty path without calling the
        /// client. Otherwise it awaits the client and publishes the string it returns.
        /// </summary>
        private async void GetDefaultColorFromExe(string path)
        {
            try
            {
                this.StatusMessageEvent.Publish("Calling GetDefaultColorFromExe: " + path);
                if (string.IsNullOrEmpty(path))
                {
                    this.StatusMessageEvent.Publish("Error, path is null or empty: " + path);
                    return;
                }
                // The returned string is concatenated as is. A null result shows up as nothing
                // after "Returned: ".
                String result = await this.GameManagerClient.GetDefaultColorFromExeAsync(path);
                this.StatusMessageEvent.Publish("Returned: " + result);
            }
            catch (Exception e)
            {
                this.StatusMessageEvent.Publish("Calling GetDefaultColorFromExe threw an exception: " + e.Message);
            }
        }

        /// <summary>
        /// Unlike most handlers here, passes the GameSignature directly instead of wrapping it in a
        /// GameInfo.
        /// </summary>
        private async void GetDefaultColorFromGameSignature(GameSignature gameSignature)
        {
            try
            {
                this.StatusMessageEvent.Publish($"Calling GetDefaultColorFromGameSignature: {gameSignature.DisplayName} - {gameSignature.EntryGUID}");
                String result = await this.GameManagerClient.GetDefaultColorFromGameSignatureAsync(gameSignature);
                this.StatusMessageEvent.Publish("Returned: " + result);
            }
            catch (Exception e)
            {
                this.StatusMessageEvent.Publish("Calling GetDefaultColorFromGameSignature threw an exception: " + e.Message);
            }
        }

        /// <summary>
        /// Uses the same guard and reporting as GetDefaultColorFromExe, routed to
        /// GetDefaultColorFromImageAsync.
        /// </summary>
        private async void GetDefaultColorFromImagePath(string path)
        {
            try
            {
                this.StatusMessageEvent.Publish("Calling GetDefaultColorFromImagePath: " + path);
                if (string.IsNullOrEmpty(path))
                {
                    this.StatusMessageEvent.Publish("Error, path is null or empty: " + path);
                    return;
                }
                String result = await this.GameManagerClient.GetDefaultColorFromImageAsync(path);
                this.StatusMessageEvent.Publish("Returned: " + result);
            }
            catch (Exception e)
            {
                this.StatusMessageEvent.Publish("Calling GetDefaultColorFromImagePath threw an exception: " + e.Message);
            }
        }

        /// <summary>
        /// Hands the command's string to GetDefaultColorFromSteamUrlAsync. Only emptiness is
        /// checked here, not the form of the URL.
        /// </summary>
        private async void GetDefaultColorFromUrl(string path)
        {
            try
            {
                this.StatusMessageEvent.Publish("Calling GetDefaultColorFromUrl: " + path);
                if (string.IsNullOrEmpty(path))
                {
                    this.StatusMessageEvent.Publish("Error, path is null or empty: " + path);
                    return;
                }
                String result = await this.GameManagerClient.GetDefaultColorFromSteamUrlAsync(path);
                this.StatusMessageEvent.Publish("Returned: " + result);
            }
            catch (Exception e)
            {
                this.StatusMessageEvent.Publish("Calling GetDefaultColorFromUrl threw an exception: " + e.Message);
            }
        }

        /// <summary>
        /// Asks the client for the game's color through a GameInfo built from the signature, then
        /// publishes the returned string.
        /// </summary>
        private async void GetGameColor(GameSignature gameSignature)
        {
            try
            {
                this.StatusMessageEvent.Publish($"Calling GetGameColor: {gameSignature.DisplayName} - {gameSignature.EntryGUID}");
                String result = await this.GameManagerClient.GetGameColorAsync(new GameInfo(gameSignature));
                this.StatusMessageEvent.Publish("Returned: " + result);
            }
            catch (Exception e)
            {
                this.StatusMessageEvent.Publish("Calling GetGameColor threw an exception: " + e.Message);
            }
        }

        /// <summary>
        /// The enum value is formatted by interpolation, so the published text is its member name,
        /// such as E_TRUE or E_DEFAULT.
        /// </summary>
        private async void GetHiddenState(GameSignature gameSignature)
        {
            try
            {
                this.StatusMessageEvent.Publish($"Calling GetHiddenState: {gameSignature.DisplayName} - {gameSignature.EntryGUID}");
                GameAttributeState result = await this.GameManagerClient.GetHiddenStateAsync(new GameInfo(gameSignature));
                this.StatusMessageEvent.Publish($"Returned: {result}");
            }
            catch (Exception e)
            {
                this.StatusMessageEvent.Publish("Calling GetHiddenState threw an exception: " + e.Message);
            }
        }

        /// <summary>
        /// The DateTime is formatted with the current culture when it is interpolated, so the
        /// published text differs between machine locales.
        /// </summary>
        private async void GetInteractTime(GameSignature gameSignature)
        {
            try
            {
                this.StatusMessageEvent.Publish($"Calling GetInteractTime: {gameSignature.DisplayName} - {gameSignature.EntryGUID}");
                DateTime result = await this.GameManagerClient.GetInteractTimeAsync(new GameInfo(gameSignature));
                this.StatusMessageEvent.Publish($"Returned: {result}");
            }
            catch (Exception e)
            {
                this.StatusMessageEvent.Publish("Calling GetInteractTime threw an exception: " + e.Message);
            }
        }

        /// <summary>
        /// The client call takes no game argument. The published line relies on
        /// GameLastPlayedInfo's string form.
        /// </summary>
        private async void GetLastPlayedGame(GameSignature gameSignature)
        {
            try
            {
                this.StatusMessageEvent.Publish($"Calling GetLastPlayedGame: {gameSignature.DisplayName} - {gameSignature.EntryGUID}");
                GameLastPlayedInfo result = await this.GameManagerClient.GetLastPlayedGameAsync();
                this.StatusMessageEvent.Publish($"Returned: {result}");
            }
            catch (Exception e)
            {
                this.StatusMessageEvent.Publish("Calling GetLastPlayedGame threw an exception: " + e.Message);
            }
        }

        private async void GetOverlayState(GameSignature gameSignature)
        {
            try
            {
                this.StatusMessageEvent.Publish($"Calling GetOverlayState: {gameSignature.DisplayName} - {gameSignature.EntryGUID}");
                GameAttributeState result = await this.GameManagerClient.GetOverlayStateAsync(new GameInfo(gameSignature));
                this.StatusMessageEvent.Publish($"Returned: {result}");
            }
            catch (Exception e)
            {
                this.StatusMessageEvent.Publish("Calling GetOverlayState threw an exception: " + e.Message);
            }
        }

        /// <summary>
        /// A null count from the command parameter becomes 0 before the call. The count line is
        /// published first, then one line per entry in the order the list returns them. A null list
        /// throws at Count, and the catch reports it.
        /// </summary>
        private async void GetRecentPlayedGames(int? numEntries)
        {
            try
            {
                this.StatusMessageEvent.Publish($"Calling GetRecentPlayedGames: {numEntries}");
                List<GameLastPlayedInfo> result = await this.GameManagerClient.GetRecentPlayedGamesAsync(numEntries ?? 0);
                this.StatusMessageEvent.Publish($"Returned: {result.Count} games");
                foreach (GameLastPlayedInfo info in result)
                {
                    this.StatusMessageEvent.Publish(info.ToString());
                }
            }
            catch (Exception e)
            {
                this.StatusMessageEvent.Publish("Calling GetRecentPlayedGames threw an exception: " + e.Message);
            }
        }

        /// <summary>
        /// The unit published is seconds, so a result of 3600 reads "Returned: 3600 seconds".
        /// </summary>
        private async void GetTotalUserPlayTime(GameSignature gameSignature)
        {
            try
            {
                this.StatusMessageEvent.Publish($"Calling GetTotalUserPlayTime: {gameSignature.DisplayName} - {gameSignature.EntryGUID}");
                int result = await this.GameManagerClient.GetTotalPlayedTimeAsync(new GameInfo(gameSignature));
                this.StatusMessageEvent.Publish($"Returned: {result} seconds");
            }
            catch (Exception e)
            {
                this.StatusMessageEvent.Publish("Calling GetTotalUserPlayTime threw an exception: " + e.Message);
            }
        }

        /// <summary>
        /// Publishes the DateTime from GetUserLastInteractTimeAsync, formatted with the current
        /// culture as in GetInteractTime.
        /// </summary>
        private async void GetUserLastInteractTime(GameSignature gameSignature)
        {
            try
            {
                this.StatusMessageEvent.Publish($"Calling GetUserLastInteractTime: {gameSignature.DisplayName} - {gameSignature.EntryGUID}");
                DateTime result = await this.GameManagerClient.GetUserLastInteractTimeAsync(new GameInfo(gameSignature));
                this.StatusMessageEvent.Publish($"Returned: {result}");
            }
            catch (Exception e)
            {
                this.StatusMessageEvent.Publish("Calling GetUserLastInteractTime threw an exception: " + e.Message);
            }
        }

        /// <summary>
        /// Publishes the launch parameter string the client holds for the game. A null result
        /// appears as nothing after "Returned: ".
        /// </summary>
        private async void GetUserLaunchParameters(GameSignature gameSignature)
        {
            try
            {
                this.StatusMessageEvent.Publish($"Calling GetUserLaunchParameters: {gameSignature.DisplayName} - {gameSignature.EntryGUID}");
                String result = await this.GameManagerClient.GetUserLaunchParametersAsync(new GameInfo(gameSignature));
                this.StatusMessageEvent.Publish("Returned: " + result);
            }
            catch (Exception e)
            {
                this.StatusMessageEvent.Publish("Calling GetUserLaunchParameters threw an exception: " + e.Message);
            }
        }

        /// <summary>
        /// Publishes the integer count the client returns for the game, with no unit attached.
        /// </summary>
        private async void GetUserTotalGameplayCount(GameSignature gameSignature)
        {
            try
            {
                this.StatusMessageEvent.Publish($"Calling GetUserTotalGameplayCount: {gameSignature.DisplayName} - {gameSignature.EntryGUID}");
                int result = await this.GameManagerClient.GetUserTotalGameplayCountAsync(new GameInfo(gameSignature));
                this.StatusMessageEvent.Publish($"Returned: {result}");
            }
            catch (Exception e)
            {
                this.StatusMessageEvent.Publish("Calling GetUserTotalGameplayCount threw an exception: " + e.Message);
            }
        }

        /// <summary>
        /// Publishes the working directory string the client returns. SetWorkingDirectory is the
        /// matching setter.
        /// </summary>
        private async void GetWorkingDirectory(GameSignature gameSignature)
        {
            try
            {
                this.StatusMessageEvent.Publish($"Calling GetWorkingDirectory: {gameSignature.DisplayName} - {gameSignature.EntryGUID}");
                String result = await this.GameManagerClient.GetWorkingDirectoryAsync(new GameInfo(gameSignature));
                this.StatusMessageEvent.Publish("Returned: " + result);
            }
            catch (Exception e)
            {
                this.StatusMessageEvent.Publish("Calling GetWorkingDirectory threw an exception: " + e.Message);
            }
        }

        /// <summary>
        /// Uses the signature's own EntryGUID as the import key and leaves the duplicate check and
        /// the list update to DoGameSignatureImport. Exceptions from that synchronous call are
        /// caught and reported here.
        /// </summary>
        private async void ImportGameSignatureToMgl(GameSignature gameSignature)
        {
            try
            {
                this.StatusMessageEvent.Publish($"Calling ImportGameSignatureToMgl: {gameSignature.DisplayName} - {gameSignature.EntryGUID}");
                Guid entryGuid = gameSignature.EntryGUID;
                this.StatusMessageEvent.Publish($"No game found in the EGID, using original game info");
                this.DoGameSignatureImport(gameSignature, entryGuid);
            }
            catch (Exception e)
            {
                this.StatusMessageEvent.Publish("Calling ImportGameSignatureToMgl threw an exception: " + e.Message);
            }
        }

        /// <summary>
        /// Creates every command with its handler and a can-execute predicate that ignores the
        /// parameter and looks only at view-model state. ObservesProperty makes Prism raise
        /// CanExecuteChanged when GameManagerClient or SelectedSignature reports a change, so
        /// buttons enable once a client exists and a game is selected. The predicate checks
        /// SelectedSignature while the handler uses the passed parameter, so the view has to bind
        /// the parameter to a signature. A null parameter still reaches the handler and fails
        /// inside its try.
        /// </summary>
        private void InitializeCommands()
        {
            this.CommandGetInteractTime = new DelegateCommand<GameSignature>(this.GetInteractTime, s => this.GameManagerClient != null && this.SelectedSignature != null).ObservesProperty(() => this.GameManagerClient).ObservesProperty(() => this.SelectedSignature);
            this.CommandGetUserLastInteractTime = new DelegateCommand<GameSignature>(this.GetUserLastInteractTime, s => this.GameManagerClient != null && this.SelectedSignature != null).ObservesProperty(() => this.GameManagerClient).ObservesProperty(() => this.SelectedSignature);
            this.CommandGetTotalUserPlayTime = new DelegateCommand<GameSignature>(this.GetTotalUserPlayTime, s => this.GameManagerClient != null && this.SelectedSignature != null).ObservesProperty(() => this.GameManagerClient).ObservesProperty(() => this.SelectedSignature);
            this.CommandGetUserLaunchParameters = new DelegateCommand<GameSignature>(this.GetUserLaunchParameters, s => this.GameManagerClient != null && this.SelectedSignature != null).ObservesProperty(() => this.GameManagerClient).ObservesProperty(() => this.SelectedSignature);
            this.CommandSetUserLaunchParameters = new DelegateCommand<Tuple<GameSignature, string>>(this.SetUserLaunchParameters, s => this.GameManagerClient != null && this.SelectedSignature != null).ObservesProperty(() => this.GameManagerClient).ObservesProperty(() => this.SelectedSignature);
            this.CommandGetWorkingDirectory = new DelegateCommand<GameSignature>(this.GetWorkingDirectory, s => this.GameManagerClient != null && this.SelectedSignature != null).ObservesProperty(() => this.GameManagerClient).ObservesProperty(() => this.SelectedSignature);
            this.CommandSetWorkingDirectory = new DelegateCommand<Tuple<GameSignature, string>>(this.SetWorkingDirectory, s => this.GameManagerClient != null && this.SelectedSignature != null).ObservesProperty(() => this.GameManagerClient).ObservesProperty(() => this.SelectedSignature);
            this.CommandGetLastPlayedGame = new DelegateCommand<GameSignature>(this.GetLastPlayedGame, s => this.GameManagerClient != null && this.SelectedSignature != null).ObservesProperty(() => this.GameManagerClient).ObservesProperty(() => this.SelectedSignature);
            // Needs only a client, because the entry count does not depend on a selection.
            this.CommandGetRecentPlayedGames = new DelegateCommand<int?>(this.GetRecentPlayedGames, s => this.GameManagerClient != null).ObservesProperty(() => this.GameManagerClient);
            this.CommandGetUserTotalGameplayCount = new DelegateCommand<GameSignature>(this.GetUserTotalGameplayCount, s => this.GameManagerClient != null && this.SelectedSignature != null).ObservesProperty(() => this.GameManagerClient).ObservesProperty(() => this.SelectedSignature);
            this.CommandGetOverlayState = new DelegateCommand<GameSignature>(this.GetOverlayState, s => this.GameManagerClient != null && this.SelectedSignature != null).ObservesProperty(() => this.GameManagerClient).ObservesProperty(() => this.SelectedSignature);
            this.CommandEnableOverlayState = new DelegateCommand<GameSignature>(this.EnableOverlayState, s => this.GameManagerClient != null && this.SelectedSignature != null).ObservesProperty(() => this.GameManagerClient).ObservesProperty(() => this.SelectedSignature);
            this.CommandDisableOverlayState = new DelegateCommand<GameSignature>(this.DisableOverlayState, s => this.GameManagerClient != null && this.SelectedSignature != null).ObservesProperty(() => this.GameManagerClient).ObservesProperty(() => this.SelectedSignature);
            this.CommandGetHiddenState = new DelegateCommand<GameSignature>(this.GetHiddenState, s => this.GameManagerClient != null && this.SelectedSignature != null).ObservesProperty(() => this.GameManagerClient).ObservesProperty(() => this.SelectedSignature);
            this.CommandSetHiddenStateTrue = new DelegateCommand<GameSignature>(this.SetHiddenStateTrue, s => this.GameManagerClient != null && this.SelectedSignature != null).ObservesProperty(() => this.GameManagerClient).ObservesProperty(() => this.SelectedSignature);
            this.CommandSetHiddenStateFalse = new DelegateCommand<GameSignature>(this.SetHiddenStateFalse, s => this.GameManagerClient != null && this.SelectedSignature != null).ObservesProperty(() => this.GameManagerClient).ObservesProperty(() => this.SelectedSignature);
            this.CommandUpdateDisplayIcon = new DelegateCommand<Tuple<GameSignature, string>>(this.UpdateDisplayIcon, s => this.GameManagerClient != null && this.SelectedSignature != null).ObservesProperty(() => this.GameManagerClient).ObservesProperty(() => this.SelectedSignature);
            this.CommandGetGameColor = new DelegateCommand<GameSignature>(this.GetGameColor, s => this.GameManagerClient != null && this.SelectedSignature != null).ObservesProperty(() => this.GameManagerClient).ObservesProperty(() => this.SelectedSignature);
            // The three string-based color lookups depend only on the client, so they can be used
            // with nothing selected.
            this.CommandGetDefaultColorFromExe = new DelegateCommand<string>(this.GetDefaultColorFromExe, s => this.GameManagerClient != null).ObservesProperty(() => this.GameManagerClient);
            this.CommandGetDefaultColorFromUrl = new DelegateCommand<string>(this.GetDefaultColorFromUrl, s => this.GameManagerClient != null).ObservesProperty(() => this.GameManagerClient);
            this.CommandGetDefaultColorFromImagePath = new DelegateCommand<string>(this.GetDefaultColorFromImagePath, s => this.GameManagerClient != null).ObservesProperty(() => this.GameManagerClient);
            this.CommandGetDefaultColorFromGameSignature = new DelegateCommand<GameSignature>(this.GetDefaultColorFromGameSignature, s => this.GameManagerClient != null && this.SelectedSignature != null).ObservesProperty(() => this.GameManagerClient).ObservesProperty(() => this.SelectedSignature);
            this.CommandSetGameColor = new DelegateCommand<Tuple<GameSignature, string>>(this.SetGameColor, s => this.GameManagerClient != null && this.SelectedSignature != null).ObservesProperty(() => this.GameManagerClient).ObservesProperty(() => this.SelectedSignature);
            this.CommandLaunchGame = new DelegateCommand<GameSignature>(this.LaunchGame, s => this.GameManagerClient != null && this.SelectedSignature != null).ObservesProperty(() => this.GameManagerClient).ObservesProperty(() => this.SelectedSignature);
            // Binds the abstract method, so the derived class's override runs when the command
            // executes.
            this.CommandRemoveGameSignature = new DelegateCommand<GameSignature>(this.RemoveGameSignature, s => this.GameManagerClient != null && this.SelectedSignature != null).ObservesProperty(() => this.GameManagerClient).ObservesProperty(() => this.SelectedSignature);
            this.CommandImportGameSignatureToMgl = new DelegateCommand<GameSignature>(this.ImportGameSignatureToMgl, s => this.GameManagerClient != null && this.SelectedSignature != null).ObservesProperty(() => this.GameManagerClient).ObservesProperty(() => this.SelectedSignature);
            // SaveGameSignature makes no client call, yet it is still gated on a client being
            // present, like the other signature commands.
            this.CommandSaveGameSignature = new DelegateCommand<Tuple<GameSignature, string>>(this.SaveGameSignature, s => this.GameManagerClient != null && this.SelectedSignature != null).ObservesProperty(() => this.GameManagerClient).ObservesProperty(() => this.SelectedSignature);
            this.CommandTestAlias = new DelegateCommand<GameSignature>(this.TestAlias, s => this.GameManagerClient != null && this.SelectedSignature != null).ObservesProperty(() => this.GameManagerClient).ObservesProperty(() => this.SelectedSignature);
            this.CommandTestFavoriteState = new DelegateCommand<GameSignature>(this.TestFavoriteState, s => this.GameManagerClient != null && this.SelectedSignature != null).ObservesProperty(() => this.GameManagerClient).ObservesProperty(() => this.SelectedSignature);
            this.CommandTestHiddenState = new DelegateCommand<GameSignature>(this.TestHiddenState, s => this.GameManagerClient != null && this.SelectedSignature != null).ObservesProperty(() => this.GameManagerClient).ObservesProperty(() => this.SelectedSignature);
            this.CommandTestHWBoostState = new DelegateCommand<GameSignature>(this.TestHWBoostState, s => this.GameManagerClient != null && this.SelectedSignature != null).ObservesProperty(() => this.GameManagerClient).ObservesProperty(() => this.SelectedSignature);
            this.CommandTestOverlayState = new DelegateCommand<GameSignature>(this.TestOverlayState, s => this.GameManagerClient != null && this.SelectedSignature != null).ObservesProperty(() => this.GameManagerClient).ObservesProperty(() => this.SelectedSignature);
        }

        /// <summary>
        /// Passes the signature directly rather than a GameInfo and publishes the Boolean the
        /// client returns, which appears as True or False.
        /// </summary>
        private async void LaunchGame(GameSignature gameSignature)
        {
            try
            {
                this.StatusMessageEvent.Publish($"Calling LaunchGame: {gameSignature.DisplayName} - {gameSignature.EntryGUID}");
                Boolean result = await this.GameManagerClient.LaunchGameAsync(gameSignature);
                this.StatusMessageEvent.Publish($"Returned: {result}");
            }
            catch (Exception e)
            {
                this.StatusMessageEvent.Publish("Calling LaunchGame threw an exception: " + e.Message);
            }
        }

        /// <summary>
        /// Validates SelectedSignature first and refuses to write when any rule fails. Otherwise it
        /// copies the signature through CopyGameSignatureSettingsForMgl into a new GameSignature
        /// and serializes that copy to the path in Item2. The method is synchronous, so the file is
        /// written before the command returns.
        /// </summary>
        private void SaveGameSignature(Tuple<GameSignature, string> data)
        {
            try
            {
                // Validation publishes its own ERROR lines before returning, so this warning
                // banner follows the list of problems.
                if (this.CheckGameSignatureSettings(this.SelectedSignature))
                {
                    this.StatusMessageEvent.Publish("============== WARNING ==============\r\nSignature not saved due to errors!");
                }
                else
                {
                    this.StatusMessageEvent.Publish("Saving " + data.Item1.DisplayName + " signature to " + data.Item2);
                    // The path is checked only after validation has passed. An invalid signature
                    // with no path therefore reports the validation errors, not the path error.
                    if (string.IsNullOrEmpty(data.Item2))
                    {
                        this.StatusMessageEvent.Publish("Error, path is null or empty: " + data.Item2);
                    }
                    else
                    {
                        // Serializing a fresh copy writes only what the copy method transfers, not
                        // the whole selected object.
                        GameSignature gs = new GameSignature();
                        gs.CopyGameSignatureSettingsForMgl(this.SelectedSignature);
                        this.serializers.XmlSerializer.Serialize(gs, data.Item2);
                        this.StatusMessageEvent.Publish("Done saving " + gs.DisplayName + " signature to " + data.Item2);
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception, including one from the serializer, is reported with the selected
                // signature's name and the target path.
                this.StatusMessageEvent.Publish($"Failed to save {this.SelectedSignature.DisplayName} signature to {data.Item2}: {e.Message}");
            }
        }

        /// <summary>
        /// Rejects a null or empty color before calling the client. Any other string is passed
        /// through without further checks.
        /// </summary>
        private async void SetGameColor(Tuple<GameSignature, string> data)
        {
            try
            {
                this.StatusMessageEvent.Publish($"Calling SetGameColor: {data.Item1.DisplayName} - {data.Item1.EntryGUID}, {data.Item2}");
                if (string.IsNullOrEmpty(data.Item2))
                {
                    this.StatusMessageEvent.Publish("Error, color is null or empty: " + data.Item2);
                    return;
                }
                GameScannerErrorCode result = await this.GameManagerClient.SetGameColorAsync(new GameInfo(data.Item1), data.Item2);
                this.StatusMessageEvent.Publish($"Returned: {result}");
            }
            catch (Exception e)
            {
                this.StatusMessageEvent.Publish("Calling SetGameColor threw an exception: " + e.Message);
            }
        }

        /// <summary>
        /// Passes false to SetHiddenStateAsync. TestHiddenState uses the same call when it toggles
        /// a starting E_TRUE state.
        /// </summary>
        private async void SetHiddenStateFalse(GameSignature gameSignature)
        {
            try
            {
                this.StatusMessageEvent.Publish($"Calling SetHiddenStateFalse: {gameSignature.DisplayName} - {gameSignature.EntryGUID}");
                GameScannerErrorCode result = await this.GameManagerClient.SetHiddenStateAsync(new GameInfo(gameSignature), false);
                this.StatusMessageEvent.Publish($"Returned: {result}");
            }
            catch (Exception e)
            {
                this.StatusMessageEvent.Publish("Calling SetHiddenStateFalse threw an exception: " + e.Message);
            }
        }

        /// <summary>
        /// Passes true to SetHiddenStateAsync and publishes the returned error code as its enum
        /// name.
        /// </summary>
        private async void SetHiddenStateTrue(GameSignature gameSignature)
        {
            try
            {
                this.StatusMessageEvent.Publish($"Calling SetHiddenStateTrue: {gameSignature.DisplayName} - {gameSignature.EntryGUID}");
                GameScannerErrorCode result = await this.GameManagerClient.SetHiddenStateAsync(new GameInfo(gameSignature), true);
                this.StatusMessageEvent.Publish($"Returned: {result}");
            }
            catch (Exception e)
            {
                this.StatusMessageEvent.Publish("Calling SetHiddenStateTrue threw an exception: " + e.Message);
            }
        }

        /// <summary>
        /// Stops on null or empty parameters, so this command cannot clear the launch parameters by
        /// sending an empty string.
        /// </summary>
        private async void SetUserLaunchParameters(Tuple<GameSignature, string> data)
        {
            try
            {
                this.StatusMessageEvent.Publish($"Calling SetUserLaunchParameters: {data.Item1.DisplayName} - {data.Item1.EntryGUID}, {data.Item2}");
                if (string.IsNullOrEmpty(data.Item2))
                {
                    this.StatusMessageEvent.Publish("Error, launch parameter is null or empty: " + data.Item2);
                    return;
                }
                GameScannerErrorCode result = await this.GameManagerClient.SetUserLaunchParametersAsync(new GameInfo(data.Item1), data.Item2);
                this.StatusMessageEvent.Publish($"Returned: {result}");
            }
            catch (Exception e)
            {
                this.StatusMessageEvent.Publish("Calling SetUserLaunchParameters threw an exception: " + e.Message);
            }
        }

        /// <summary>
        /// Same guard as the other setters. A null or empty directory is reported and never reaches
        /// the client.
        /// </summary>
        private async void SetWorkingDirectory(Tuple<GameSignature, string> data)
        {
            try
            {
                this.StatusMessageEvent.Publish($"Calling SetWorkingDirectory: {data.Item1.DisplayName} - {data.Item1.EntryGUID}, {data.Item2}");
                if (string.IsNullOrEmpty(data.Item2))
                {
                    this.StatusMessageEvent.Publish("Error, path is null or empty: " + data.Item2);
                    return;
                }
                GameScannerErrorCode result = await this.GameManagerClient.SetWorkingDirectoryAsync(new GameInfo(data.Item1), data.Item2);
                this.StatusMessageEvent.Publish($"Returned: {result}");
            }
            catch (Exception e)
            {
                this.StatusMessageEvent.Publish("Calling SetWorkingDirectory threw an exception: " + e.Message);
            }
        }

        /// <summary>
        /// Runs a set, read-back and restore round trip on the alias. The report lines are gathered
        /// in testResult and published only at the end. If a client call throws midway, none of the
        /// gathered lines appear, only the exception message.
        /// </summary>
        private async void TestAlias(GameSignature gameSignature)
        {
            try
            {
                this.StatusMessageEvent.Publish($"Calling TestAlias: {gameSignature.DisplayName} - {gameSignature.EntryGUID}");

                GameInfo gameInfo = new GameInfo(gameSignature);
                String previousAlias = await this.GameManagerClient.GetAliasAsync(gameInfo);
                // An empty alias is replaced by the display name, and both the test and the
                // restore use that value. For example, with no alias and display name "Foo", the
                // test alias is "Foo Test Alias" and the restore sets "Foo".
                if (string.IsNullOrEmpty(previousAlias))
                {
                    previousAlias = gameSignature.DisplayName;
                }

                String testAlias = previousAlias + " Test Alias";

                List<String> testResult = new List<string>();
                testResult.Add("---Begin Alias Test---");
                testResult.Add("Original game Alias: \"" + previousAlias + "\"");
                testResult.Add("Setting game Alias to: \"" + testAlias + "\"");

                GameScannerErrorCode setAliasResult = await this.GameManagerClient.SetAliasAsync(gameInfo, testAlias);
                // Only a successful set leads to the read-back and restore. Any other code skips
                // them and leaves the alias as it was.
                if (setAliasResult == GameScannerErrorCode.E_SUCCESS)
                {
                    String newAlias = await this.GameManagerClient.GetAliasAsync(gameInfo);
                    testResult.Add("New Alias: \"" + newAlias + "\"");
                    testResult.Add("Setting Alias back to original value...");

                    // The report shows the alias read back after this call, not the call's own
                    // error code.
                    setAliasResult = await this.GameManagerClient.SetAliasAsync(gameInfo, previousAlias);

                    newAlias = await this.GameManagerClient.GetAliasAsync(gameInfo);
                    testResult.Add("Alias: \"" + newAlias + "\"");

                    testResult.Add("----End Alias Test----");
                }
                else
                {
                    testResult.Add($"[!!!] Failed to set Alias, Error code: {setAliasResult}");
                    testResult.Add("-----End Alias Test----");
                }

                // All lines are published together after the client calls, so the report stays
                // contiguous in the status output.
                foreach (string test in testResult)
                {
                    this.StatusMessageEvent.Publish(test);
                }
            }
            catch (Exception e)
            {
                this.StatusMessageEvent.Publish("Calling TestAlias threw an exception: " + e.Message);
            }
        }

        /// <summary>
        /// Reads the favorite state, sets its opposite, reads it back, then sets it back and reads
        /// it once more. E_FALSE and E_DEFAULT both toggle to true, and E_TRUE toggles to false.
        /// Any other value throws ArgumentOutOfRangeException, which the catch reports.
        /// </summary>
        private async void TestFavoriteState(GameSignature gameSignature)
        {
            try
            {
                this.StatusMessageEvent.Publish($"Calling TestFavoriteState: {gameSignature.DisplayName} - {gameSignature.EntryGUID}");
                GameInfo gameInfo = new GameInfo(gameSignature);
                GameAttributeState previousState = await this.GameManagerClient.GetFavoriteStateAsync(gameInfo);

                List<String> testResult = new List<string>();
                testResult.Add("---Begin Favorite State Test---");
                testResult.Add($"Current Favorite State: \"{previousState}\"");
                testResult.Add("Toggling Favorite State...");

                GameScannerErrorCode setStateResult;
                // E_DEFAULT is handled like E_FALSE, because the setter takes only a bool and has
                // no way to express a default value.
                switch (previousState)
                {
                case GameAttributeState.E_FALSE:
                    setStateResult = await this.GameManagerClient.SetFavoriteStateAsync(gameInfo, true);
                    break;
                case GameAttributeState.E_TRUE:
                    setStateResult = await this.GameManagerClient.SetFavoriteStateAsync(gameInfo, false);
                    break;
                case GameAttributeState.E_DEFAULT:
                    setStateResult = await this.GameManagerClient.SetFavoriteStateAsync(gameInfo, true);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
                }

                // On failure only the end marker is added, so the report shows the starting state
                // but not the error code.
                if (setStateResult == GameScannerErrorCode.E_SUCCESS)
                {
                    GameAttributeState newState = await this.GameManagerClient.GetFavoriteStateAsync(gameInfo);
                    testResult.Add($"New Favorite State: \"{newState}\"");
                    testResult.Add("Setting Favorite State back to original value...");

                    // The restore passes true only when the start was E_TRUE. A start of E_DEFAULT
                    // is restored by setting false, so the final read may show a state other than
                    // E_DEFAULT.
                    setStateResult = await this.GameManagerClient.SetFavoriteStateAsync(gameInfo, previousState == GameAttributeState.E_TRUE);

                    newState = await this.GameManagerClient.GetFavoriteStateAsync(gameInfo);
                    testResult.Add($"Favorite State: \"{newState}\"");

                    testResult.Add("----End Favorite State Test----");
                }
                else
                {
                    testResult.Add("-----End Favorite State Test----");
                }

                // Published only after all client calls have finished, as in TestAlias.
                foreach (string test in testResult)
                {
                    this.StatusMessageEvent.Publish(test);
                }
            }
            catch (Exception e)
            {
                this.StatusMessageEvent.Publish("Calling TestFavoriteState threw an exception: " + e.Message);
            }
        }

        /// <summary>
        /// Runs the same toggle, read-back and restore sequence as TestFavoriteState, applied to
        /// the hidden state through GetHiddenStateAsync and SetHiddenStateAsync.
        /// </summary>
        private async void TestHiddenState(GameSignature gameSignature)
        {
            try
            {
                this.StatusMessageEvent.Publish($"Calling TestHiddenState: {gameSignature.DisplayName} - {gameSignature.EntryGUID}");
                GameInfo gameInfo = new GameInfo(gameSignature);
                GameAttributeState previousState = await this.GameManagerClient.GetHiddenStateAsync(gameInfo);

                List<String> testResult = new List<string>();
                testResult.Add("---Begin Hidden State Test---");
                testResult.Add($"Current Hidden State: \"{previousState}\"");
                testResult.Add("Toggling Hidden State...");

                GameScannerErrorCode setStateResult;
                switch (previousState)
                {
                case GameAttributeState.E_FALSE:
                    setStateResult = await this.GameManagerClient.SetHiddenStateAsync(gameInfo, true);
                    break;
                case GameAttributeState.E_TRUE:
                    setStateResult = await this.GameManagerClient.SetHiddenStateAsync(gameInfo, false);
                    break;
                case GameAttributeState.E_DEFAULT:
                    setStateResult = await this.GameManagerClient.SetHiddenStateAsync(gameInfo, true);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
                }

                if (setStateResult == GameScannerErrorCode.E_SUCCESS)
                {
                    GameAttributeState newState = await this.GameManagerClient.GetHiddenStateAsync(gameInfo);
                    testResult.Add($"New Hidden State: \"{newState}\"");
                    testResult.Add("Setting Hidden State back to original value...");

                    // As in the favorite test, a starting E_DEFAULT is restored by passing false.
                    setStateResult = await this.GameManagerClient.SetHiddenStateAsync(gameInfo, previousState == GameAttributeState.E_TRUE);

                    newState = await this.GameManagerClient.GetHiddenStateAsync(gameInfo);
                    testResult.Add($"Hidden State: \"{newState}\"");

                    testResult.Add("----End Hidden State Test----");
                }
                else
                {
                    testResult.Add("-----End Hidden State Test----");
                }

                foreach (string test in testResult)
                {
                    this.StatusMessageEvent.Publish(test);
                }
            }
            catch (Exception e)
            {
                this.StatusMessageEvent.Publish("Calling TestHiddenState threw an exception: " + e.Message);
            }
        }

        /// <summary>
        /// Runs the same toggle, read-back and restore sequence as TestFavoriteState, applied to
        /// the hardware boost state through GetHwBoostStateAsync and SetHwBoostStateAsync.
        /// </summary>
        private async void TestHWBoostState(GameSignature gameSignature)
        {
            try
            {
                this.StatusMessageEvent.Publish($"Calling TestHWBoostState: {gameSignature.DisplayName} - {gameSignature.EntryGUID}");
                GameInfo gameInfo = new GameInfo(gameSignature);
                GameAttributeState previousState = await this.GameManagerClient.GetHwBoostStateAsync(gameInfo);

                List<String> testResult = new List<string>();
                testResult.Add("---Begin HWBoost State Test---");
                testResult.Add($"Current HWBoost State: \"{previousState}\"");
                testResult.Add("Toggling HWBoost State...");

                GameScannerErrorCode setStateResult;
                switch (previousState)
                {
                case GameAttributeState.E_FALSE:
                    setStateResult = await this.GameManagerClient.SetHwBoostStateAsync(gameInfo, true);
                    break;
                case GameAttributeState.E_TRUE:
                    setStateResult = await this.GameManagerClient.SetHwBoostStateAsync(gameInfo, false);
                    break;
                case GameAttributeState.E_DEFAULT:
                    setStateResult = await this.GameManagerClient.SetHwBoostStateAsync(gameInfo, true);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
                }

                if (setStateResult == GameScannerErrorCode.E_SUCCESS)
                {
                    GameAttributeState newState = await this.GameManagerClient.GetHwBoostStateAsync(gameInfo);
                    testResult.Add($"New HWBoost State: \"{newState}\"");
                    testResult.Add("Setting HWBoost State back to original value...");

                    // A starting E_DEFAULT is restored by passing false, as in the other Test*
                    // handlers.
                    setStateResult = await this.GameManagerClient.SetHwBoostStateAsync(gameInfo, previousState == GameAttributeState.E_TRUE);

                    newState = await this.GameManagerClient.GetHwBoostStateAsync(gameInfo);
                    testResult.Add($"HWBoost State: \"{newState}\"");

                    testResult.Add("----End HWBoost State Test----");
                }
                else
                {
                    testResult.Add("-----End HWBoost State Test----");
                }

                foreach (string test in testResult)
                {
                    this.StatusMessageEvent.Publish(test);
                }
            }
            catch (Exception e)
            {
                this.StatusMessageEvent.Publish("Calling TestHWBoostState threw an exception: " + e.Message);
            }
        }

        /// <summary>
        /// Runs the same toggle, read-back and restore sequence as TestFavoriteState, applied to
        /// the overlay state. It uses the same SetOverlayStateAsync call as the Enable and Disable
        /// handlers.
        /// </summary>
        private async void TestOverlayState(GameSignature gameSignature)
        {
            try
            {
                this.StatusMessageEvent.Publish($"Calling TestOverlayState: {gameSignature.DisplayName} - {gameSignature.EntryGUID}");
                GameInfo gameInfo = new GameInfo(gameSignature);
                GameAttributeState previousState = await this.GameManagerClient.GetOverlayStateAsync(gameInfo);

                List<String> testResult = new List<string>();
                testResult.Add("---Begin Overlay State Test---");
                testResult.Add($"Current Overlay State: \"{previousState}\"");
                testResult.Add("Toggling Overlay State...");

                GameScannerErrorCode setStateResult;
                switch (previousState)
                {
                case GameAttributeState.E_FALSE:
                    setStateResult = await this.GameManagerClient.SetOverlayStateAsync(gameInfo, true);
                    break;
                case GameAttributeState.E_TRUE:
                    setStateResult = await this.GameManagerClient.SetOverlayStateAsync(gameInfo, false);
                    break;
                case GameAttributeState.E_DEFAULT:
                    setStateResult = await this.GameManagerClient.SetOverlayStateAsync(gameInfo, true);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
                }

                if (setStateResult == GameScannerErrorCode.E_SUCCESS)
                {
                    GameAttributeState newState = await this.GameManagerClient.GetOverlayStateAsync(gameInfo);
                    testResult.Add($"New Overlay State: \"{newState}\"");
                    testResult.Add("Setting Overlay State back to original value...");

                    // A starting E_DEFAULT is restored by passing false, as in the other Test*
                    // handlers.
                    setStateResult = await this.GameManagerClient.SetOverlayStateAsync(gameInfo, previousState == GameAttributeState.E_TRUE);

                    newState = await this.GameManagerClient.GetOverlayStateAsync(gameInfo);
                    testResult.Add($"Overlay State: \"{newState}\"");

                    testResult.Add("----End Overlay State Test----");
                }
                else
                {
                    testResult.Add("-----End Overlay State Test----");
                }

                foreach (string test in testResult)
                {
                    this.StatusMessageEvent.Publish(test);
                }
            }
            catch (Exception e)
            {
                this.StatusMessageEvent.Publish("Calling TestOverlayState threw an exception: " + e.Message);
            }
        }

        /// <summary>
        /// Rejects a null or empty icon path before the call, then publishes the error code from
        /// UpdateDisplayIconAsync.
        /// </summary>
        private async void UpdateDisplayIcon(Tuple<GameSignature, string> data)
        {
            try
            {
                this.StatusMessageEvent.Publish($"Calling UpdateDisplayIcon: {data.Item1.DisplayName} - {data.Item1.EntryGUID}, {data.Item2}");
                if (string.IsNullOrEmpty(data.Item2))
                {
                    this.StatusMessageEvent.Publish("Error, path is null or empty: " + data.Item2);
                    return;
                }
                GameScannerErrorCode result = await this.GameManagerClient.UpdateDisplayIconAsync(new GameInfo(data.Item1), data.Item2);
                this.StatusMessageEvent.Publish($"Returned: {result}");
            }
            catch (Exception e)
            {
                this.StatusMessageEvent.Publish("Calling UpdateDisplayIcon threw an exception: " + e.Message);
            }
        }
    }
}
