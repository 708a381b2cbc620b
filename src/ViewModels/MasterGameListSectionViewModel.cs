/*
 * Loads, edits, checks and saves a master list of game signatures, linking a game manager client,
 * XML serializers and shared application state. InitializeCommands binds each UI command to a
 * private method, and the commands' can-execute checks watch GameManagerClient, MglSource and
 * SelectedSignature. Each load path ends by assigning a new collection to MglSource. That setter
 * refreshes the filtered view and publishes the list and a GUID set to SharedResources. Adds and
 * removes change the same collection in place, and saves wrap it with MglVersion and
 * MinMglVersion. Failures are published as status messages rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using Microsoft.Win32;
using Prism.Commands;
using Prism.Events;
using Ixtelin.GameScannerCommon;
using Ixtelin.GameScannerCommon.Common;

namespace GameManagerTestAppCore.ViewModels
{
    /// <summary>
    /// Members not declared here, such as GameManagerClient, SharedResources, SelectedSignature,
    /// StatusMessageEvent and UpdateViewSource, are used from the base class.
    /// </summary>
    public class MasterGameListSectionViewModel : GameListFilterableViewModelBase
    {
        /// <summary>
        /// Each command property is assigned in InitializeCommands, and the private setters keep
        /// bindings from replacing them.
        /// </summary>
        public DelegateCommand CommandCheckMglEntryGuids { get; private set; }
        public DelegateCommand CommandClearUserData { get; private set; }
        public DelegateCommand CommandCreateGameSignature { get; private set; }
        public DelegateCommand<GameSignature> CommandDownloadGameInfo { get; private set; }
        public DelegateCommand CommandDownloadLatestMgl { get; private set; }
        public DelegateCommand<string> CommandGenerateMglFromRepo { get; private set; }
        public DelegateCommand CommandGetMasterGameList { get; private set; }
        public DelegateCommand<string> CommandLoadMasterGameList { get; private set; }
        public DelegateCommand<string> CommandLoadXmlMasterGameList { get; private set; }
        public DelegateCommand CommandGetServiceVersion { get; private set; }
        public DelegateCommand<string> CommandLoadGameSignature { get; private set; }
        public DelegateCommand CommandOverwriteServiceMgl { get; private set; }
        public DelegateCommand<GameSignature> CommandRemoveGameSignature { get; private set; }
        public DelegateCommand<string> CommandSaveGameSignature { get; private set; }
        public DelegateCommand<string> CommandSaveMglToTxt { get; private set; }
        public DelegateCommand<string> CommandSaveMglToXml { get; private set; }

        public ObservableCollection<GameSignature> MglSource
        {
            // Only assigning a whole new collection runs this setter. Add and Remove on the
            // current instance reach SharedResources.MasterGameList only because it holds the same
            // reference, and they leave MasterGameListGuids unchanged.
            set
            {
                this.SetProperty(ref this.mglSource, value, nameof(this.MglSource));
                this.UpdateViewSource(this.mglSource);
                this.SharedResources.MasterGameList = this.mglSource;

                // A HashSet drops repeated EntryGUIDs, so the set can be smaller than the list.
                // For example, three signatures sharing one GUID add a single entry.
                var guids = new HashSet<Guid>();
                foreach (var signature in this.MglSource)
                {
                    guids.Add(signature.EntryGUID);
                }
                this.SharedResources.MasterGameListGuids = guids;
            }
            get => this.mglSource;
        }

        /// <summary>
        /// Holds the version of the last loaded list, which is written back into GameListInfo when
        /// the list is saved encrypted.
        /// </summary>
        public String MglVersion
        {
            set => this.SetProperty(ref this.mglVersion, value, nameof(this.MglVersion));
            get => this.mglVersion;
        }

        /// <summary>
        /// Holds the minimum compatible server version from the last loaded list, which is saved
        /// alongside MglVersion.
        /// </summary>
        public String MinMglVersion
        {
            set => this.SetProperty(ref this.minMglVersion, value, nameof(this.MinMglVersion));
            get => this.minMglVersion;
        }

        public MasterGameListSectionViewModel(Models.ISharedResources sharedResources, IEventAggregator eventAggregator, ISerializers serializers, IGameSignatureHelper gameSignatureHelper)
            : base(sharedResources, eventAggregator)
        {
            this.serializers = serializers;
            this.gameSignatureHelper = gameSignatureHelper;


            // Setting the field directly skips the property setter, so MasterGameListGuids is not
            // rebuilt here. The view and SharedResources still get a non-null, empty list before
            // any load.
            this.mglSource = new ObservableCollection<GameSignature>();
            this.UpdateViewSource(this.mglSource);
            this.SharedResources.MasterGameList = this.mglSource;

            this.InitializeCommands();
        }

        /// <summary>
        /// Runs every check without stopping at the first failure and publishes one message per
        /// problem. Returns true if any check that sets hasError failed, and SaveGameSignature
        /// treats true as a reason not to save. The argument must be non-null, because its
        /// properties are read directly.
        /// </summary>
        private bool CheckGameSignatureSettings(GameSignature g)
        {
            bool hasError = false;

            // Matches only when GameInfoRIG is exactly the string "65536" under ordinal
            // comparison. A value with spaces or leading zeros does not trigger this check.
            if (!String.IsNullOrEmpty(g.GameInfoRIG) && g.GameInfoRIG.Equals("65536") && String.IsNullOrEmpty(g.OverlayTrackingOption01))
            {
                StatusMessageEvent.Publish("ERROR: Anti-Cheat GameInfoRIG was set, but no OverlayTrackingInfo01");
                hasError = true;
            }

            if ((g.SourceEx == GameSignature.GameSourceEx.E_GAMESOURCEEX_STEAM) && !String.IsNullOrEmpty(g.DefaultFolderExe32))
            {
                // The Any test runs over each string GetComponents yields, so a single component
                // not starting with \SteamApps\common\ fails the check. The prefix test ignores
                // case, so \steamapps\COMMON\ passes.
                if (this.gameSignatureHelper.GetComponents(g.DefaultFolderExe32).Any(d => !d.StartsWith(@"\SteamApps\common\", StringComparison.CurrentCultureIgnoreCase)))
                {
                    StatusMessageEvent.Publish("ERROR: Steam game with DefaultFolderExe32 that doesn't start with \"\\SteamApps\\Common\"");
                    hasError = true;
                }
            }

            // Applies the same per-component prefix rule as the check above, this time to the
            // 64-bit DefaultFolderExe field.
            if ((g.SourceEx == GameSignature.GameSourceEx.E_GAMESOURCEEX_STEAM) && !String.IsNullOrEmpty(g.DefaultFolderExe))
            {
                if (this.gameSignatureHelper.GetComponents(g.DefaultFolderExe).Any(d => !d.StartsWith(@"\SteamApps\common\", StringComparison.CurrentCultureIgnoreCase)))
                {
                    StatusMessageEvent.Publish("ERROR: Steam game with DefaultFolderExe that doesn't start with \"\\SteamApps\\Common\"");
                    hasError = true;
                }
            }

            // ToLower followed by Contains finds the folder text anywhere in the path, not only at
            // its start. For example, D:\GOG Games\X\x.exe is reported.
            if ((g.SourceEx == GameSignature.GameSourceEx.E_GAMESOURCEEX_GOG) && !String.IsNullOrEmpty(g.DefaultFolderExe) && g.DefaultFolderExe.ToLower().Contains("gog games"))
            {
                StatusMessageEvent.Publish("ERROR: DefaultFolderExe shouldn't contain \"GOG Games\"");
                hasError = true;
            }

            if ((g.SourceEx == GameSignature.GameSourceEx.E_GAMESOURCEEX_UPLAY) && !String.IsNullOrEmpty(g.DefaultFolderExe) && g.DefaultFolderExe.ToLower().Contains("ubisoft game launcher"))
            {
                StatusMessageEvent.Publish("ERROR: DefaultFolderExe shouldn't contain \"Ubisoft Game Launcher\"");
                hasError = true;
            }

            if ((g.SourceEx == GameSignature.GameSourceEx.E_GAMESOURCEEX_GOG) && !String.IsNullOrEmpty(g.RunningExe) && g.RunningExe.ToLower().Contains("gog games"))
            {
                StatusMessageEvent.Publish("ERROR: RunningExe shouldn't contain \"GOG Games\"");
                hasError = true;
            }

            // Applies the same per-component prefix rule to RunningExe for signatures whose source
            // is E_GAMESOURCEEX_STEAM.
            if ((g.SourceEx == GameSignature.GameSourceEx.E_GAMESOURCEEX_STEAM) && !String.IsNullOrEmpty(g.RunningExe))
            {
                if (this.gameSignatureHelper.GetComponents(g.RunningExe).Any(d => !d.StartsWith(@"\SteamApps\common\", StringComparison.CurrentCultureIgnoreCase)))
                {
                    StatusMessageEvent.Publish("ERROR: Steam game with RunningExe that doesn't start with \"\\SteamApps\\Common\"");
                    hasError = true;
                }
            }

            if ((g.SourceEx == GameSignature.GameSourceEx.E_GAMESOURCEEX_UPLAY) && !String.IsNullOrEmpty(g.RunningExe) && g.RunningExe.ToLower().Contains("ubisoft game launcher"))
            {
                StatusMessageEvent.Publish("ERROR: RunningExe shouldn't contain \"Ubisoft Game Launcher\"");
                hasError = true;
            }

            // ToUpper makes this test case-insensitive, so hkey_users is reported too.
            if (!String.IsNullOrEmpty(g.RegistryKey) && g.RegistryKey.ToUpper().Contains("HKEY_USERS"))
            {
                StatusMessageEvent.Publish("ERROR: RegistryKey should be \"HKEY_CURRENT_USER\" and not \"HKEY_USERS\"");
                hasError = true;
            }

            // This prefix test is case-sensitive. A key in lowercase fails it, and a HKEY_USERS
            // key fails both this check and the one above, publishing two messages.
            if (!String.IsNullOrEmpty(g.RegistryKey) && !g.RegistryKey.StartsWith("HKEY_LOCAL_MACHINE") && !g.RegistryKey.StartsWith("HKEY_CURRENT_USER"))
            {
                StatusMessageEvent.Publish("ERROR: RegistryKey should be start with \"HKEY_CURRENT_USER\" or \"HKEY_LOCAL_MACHINE\"");
                hasError = true;
            }

            // A full path here means text that starts with % or with C:\, ignoring case. A path on
            // another drive, such as D:\Games, is reported.
            if (!String.IsNullOrEmpty(g.DefaultFolder) && !g.DefaultFolder.StartsWith("%", StringComparison.CurrentCultureIgnoreCase) && !g.DefaultFolder.StartsWith(@"C:\", StringComparison.CurrentCultureIgnoreCase))
            {
                StatusMessageEvent.Publish("ERROR: DefaultFolder path needs to be a full path");
                hasError = true;
            }
            if (!String.IsNullOrEmpty(g.DefaultFolder32) && !g.DefaultFolder32.StartsWith("%", StringComparison.CurrentCultureIgnoreCase) && !g.DefaultFolder32.StartsWith(@"C:\", StringComparison.CurrentCultureIgnoreCase))
            {
                StatusMessageEvent.Publish("ERROR: DefaultFolder32 path needs to be a full path");
                hasError = true;
            }

            // Applies the full-path rule to each LaunchHelper component. This check only publishes
            // a message and leaves hasError unchanged, so it does not stop a save.
            if (!String.IsNullOrEmpty(g.LaunchHelper) && this.gameSignatureHelper.GetComponents(g.LaunchHelper).Any(gs => !gs.StartsWith("%", StringComparison.CurrentCultureIgnoreCase) && !gs.StartsWith(@"C:\", StringComparison.CurrentCultureIgnoreCase)))
            {
                StatusMessageEvent.Publish("ERROR: LaunchHelper path needs to be a full path");
            }

            // ToUpper makes the search case-insensitive, and the text is matched anywhere in the
            // key.
            if (!String.IsNullOrEmpty(g.RegistryKey) && g.RegistryKey.ToUpper().Contains("WOW6432NODE"))
            {
                StatusMessageEvent.Publish("ERROR: RegistryKey should be start not have \"WOW6432Node\"");
                hasError = true;
            }

            return hasError;
        }

        private void CheckMglEntryGuids()
        {
            // Groups the list by EntryGUID and keeps only groups with more than one member. ToList
            // materialises the groups once, so Any and the loop below do not regroup.
            var groupGuids = MglSource.GroupBy(g => g.EntryGUID).Where(g => g.Count() > 1).ToList();
            if (groupGuids.Any())
            {
                foreach (var g in groupGuids)
                {
                    // Each duplicate group publishes a header followed by one line per member. Two
                    // entries sharing a GUID therefore produce three messages.
                    StatusMessageEvent.Publish("Duplicate Entry GUIDs found for the following:");
                    foreach (var val in g)
                    {
                        StatusMessageEvent.Publish($"Duplicate: {val.DisplayName} - {val.EntryGUID}");
                    }
                }
            }
            else
            {
                StatusMessageEvent.Publish("No duplicate Entry GUIDs found");
            }
        }

        /// <summary>
        /// Clears the three lists one after another, awaiting each call before starting the next.
        /// An exception skips the remaining clears, so a failure on the UGL call leaves GSL
        /// untouched. As an async void method, its callers cannot await it or catch its errors, so
        /// the catch below is the only place failures surface.
        /// </summary>
        private async void ClearUserData()
        {
            try
            {
                StatusMessageEvent.Publish("Clearing User Data");
                StatusMessageEvent.Publish("Clearing LGL");
                var status = await this.GameManagerClient.ClearLocalGameListAsync();
                StatusMessageEvent.Publish($"Status: {status}");

                StatusMessageEvent.Publish("Clearing UGL");
                status = await this.GameManagerClient.ClearUserGameListAsync();
                StatusMessageEvent.Publish($"Status: {status}");

                StatusMessageEvent.Publish("Clearing GSL");
                status = await this.GameManagerClient.ClearGameSettingsAsync();
                StatusMessageEvent.Publish($"Status: {status}");

            }
            catch (Exception ex)
            {
                StatusMessageEvent.Publish($"Calling ClearUserData threw an exception: {ex.Message}");
            }
        }

        /// <summary>
        /// Builds an AES instance with a 128-bit block and a 256-bit key, both taken from base64
        /// resource strings. The decoded key must be 32 bytes and the IV 16 bytes, otherwise
        /// setting them throws. The caller owns and disposes the returned instance.
        /// </summary>
        private Aes CreateAes()
        {
            Aes aesAlg = Aes.Create();
            aesAlg.BlockSize = 128;
            aesAlg.KeySize = 256;
            aesAlg.Key = Convert.FromBase64String(Resources.EncryptionKey);
            aesAlg.IV = Convert.FromBase64String(Resources.EncryptionIV);
            return aesAlg;
        }

        private void CreateGameSignature()
        {
            try
            {
                StatusMessageEvent.Publish("Creating a new Game Signature");

                // A fresh random GUID and placeholder name make the new entry distinct in the list
                // until the user edits it.
                var gameSignature = new GameSignature
                {
                    EntryGUID = Guid.NewGuid(),
                    DisplayName = "New Game",
                };

                // The entry is added in place, so the MglSource setter does not run and
                // MasterGameListGuids does not gain the new GUID. Selecting the entry puts it in
                // the editor.
                this.MglSource.Add(gameSignature);
                this.SelectedSignature = gameSignature;
            }
            catch (Exception ex)
            {
                StatusMessageEvent.Publish($"Calling CreateGameSignature threw an exception: {ex.Message}");
            }
        }

        /// <summary>
        /// Only reports the status the client returns. The list shown here stays as it is until a
        /// load command runs.
        /// </summary>
        private async void DownloadLatestMgl()
        {
            try
            {
                StatusMessageEvent.Publish("Downloading latest MGL");
                var status = await this.GameManagerClient.DownloadLatestMglAsync();
                StatusMessageEvent.Publish($"Status: {status}");
            }
            catch (Exception ex)
            {
                StatusMessageEvent.Publish($"Calling DownloadLatestMgl threw an exception: {ex.Message}");
            }
        }


        /// <summary>
        /// A missing folder or an unreadable file is reported as a status message.
        /// </summary>
        private async void GenerateMglFromRepo(string folder)
        {
            try
            {
                StatusMessageEvent.Publish($"Generating MGL from Repo at {folder}");

                // Searches the given folder first. Subfolders, one level deep, are searched only
                // when that folder holds no .xml files at all, so if both levels hold files only
                // the top-level ones are read.
                var files = Directory.EnumerateFiles(folder, "*.xml").ToList();

                // if no files found, then try subfolders
                if (files.Count == 0)
                {
                    foreach (var dir in Directory.EnumerateDirectories(folder))
                    {
                        files.AddRange(Directory.EnumerateFiles(dir, "*.xml"));
                    }
                }

                var gsList = new List<GameSignature>();
                foreach (var file in files)
                {
                    // Null results are skipped. If listing a folder or deserializing a file
                    // throws, the catch reports it and the current list is kept, because MglSource
                    // is assigned only after this loop.
                    var gs = this.serializers.XmlSerializer.DeserializePath<GameSignature>(file, true);
                    if (gs != null)
                    {
                        gsList.Add(gs);
                    }
                }

                // The new list is sorted by DisplayName. MglVersion and MinMglVersion keep their
                // previous values, since a folder of signatures carries no list info.
                this.MglSource = new ObservableCollection<GameSignature>(gsList.OrderBy(g => g.DisplayName));
                StatusMessageEvent.Publish($"Generated MGL with {gsList.Count} games");
            }
            catch (Exception ex)
            {
                StatusMessageEvent.Publish($"Calling GenerateMglFromRepo threw an exception: {ex.Message}");
            }
        }

        private async void GetMasterGameList()
        {
            try
            {
                StatusMessageEvent.Publish("Calling GetMasterGameList");
                var gsl = await this.GameManagerClient.GetMasterGameListAsync();
                if (gsl != null)
                {
                    // Assigning a new collection runs the MglSource setter, which refreshes the
                    // view, SharedResources and the GUID set. Info may be null, in which case both
                    // version properties become null.
                    this.MglSource = new ObservableCollection<GameSignature>(gsl.SignatureList.OrderBy(g => g.DisplayName));
                    this.MglVersion = gsl.Info?.Version;
                    this.MinMglVersion = gsl.Info?.MinimumCompatibleServerVersion;
                    StatusMessageEvent.Publish($"Number of games in MGL: {gsl.SignatureList.Count}");
                    StatusMessageEvent.Publish($"MGL Version: {this.MglVersion}");
                    StatusMessageEvent.Publish($"Minimum Compatible Server Version: {this.MinMglVersion}");

                    // FirstOrDefault returns null for an empty list, which clears the selection.
                    this.SelectedSignature = this.MglSource.FirstOrDefault();


                    // save to file
                    var mglPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Ixtelin\GameManager3\MasterGameList.xml");
                    // Writes the list as it arrived through the plain XmlSerializer, not the
                    // encrypting one. The name gets a suffix, so the encrypted file that
                    // OverwriteServiceMgl writes at mglPath is left alone.
                    this.serializers.XmlSerializer.Serialize(gsl, mglPath + "-decrpyt");
                }
                else
                {
                    StatusMessageEvent.Publish($"GetMasterGameList returned null");
                }

            }
            catch (Exception ex)
            {
                StatusMessageEvent.Publish($"Calling GetMasterGameList threw an exception: {ex.Message}");
            }
        }

        private async void LoadMasterGameListFromGzFile(string filePath)
        {
            try
            {
                StatusMessageEvent.Publish("Calling GetMasterGameList");
                // Follows the same flow as GetMasterGameList, except that the client reads the
                // list from the given gz file instead of the service.
                var gsl = await this.GameManagerClient.GetMasterGameListFromGzFileAsync(filePath);
                if (gsl != null)
                {
                    this.MglSource = new ObservableCollection<GameSignature>(gsl.SignatureList.OrderBy(g => g.DisplayName));
                    this.MglVersion = gsl.Info?.Version;
                    this.MinMglVersion = gsl.Info?.MinimumCompatibleServerVersion;
                    StatusMessageEvent.Publish($"Number of games in MGL: {gsl.SignatureList.Count}");
                    StatusMessageEvent.Publish($"MGL Version: {this.MglVersion}");
                    StatusMessageEvent.Publish($"Minimum Compatible Server Version: {this.MinMglVersion}");

                    this.SelectedSignature = this.MglSource.FirstOrDefault();


                    // save to file
                    var mglPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Ixtelin\GameManager3\MasterGameList.xml");
                    this.serializers.XmlSerializer.Serialize(gsl, mglPath + "-decrpyt");
                }
                else
                {
                    StatusMessageEvent.Publish($"GetMasterGameList returned null");
                }

            }
            catch (Exception ex)
            {
                StatusMessageEvent.Publish($"Calling GetMasterGameList threw an exception: {ex.Message}");
            }
        }

        private async void LoadMasterGameListFromXmlFile(string filePath)
        {
            try
            {
                StatusMessageEvent.Publish("Calling GetMasterGameList");
                // Follows the same flow as GetMasterGameList, except that the client reads the
                // list from the given XML file.
                var gsl = await this.GameManagerClient.GetMasterGameListFromXmlFileAsync(filePath);
                if (gsl != null)
                {
                    this.MglSource = new ObservableCollection<GameSignature>(gsl.SignatureList.OrderBy(g => g.DisplayName));
                    this.MglVersion = gsl.Info?.Version;
                    this.MinMglVersion = gsl.Info?.MinimumCompatibleServerVersion;
                    StatusMessageEvent.Publish($"Number of games in MGL: {gsl.SignatureList.Count}");
                    StatusMessageEvent.Publish($"MGL Version: {this.MglVersion}");
                    StatusMessageEvent.Publish($"Minimum Compatible Server Version: {this.MinMglVersion}");

                    this.SelectedSignature = this.MglSource.FirstOrDefault();


                    // save to file
                    var mglPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Ixtelin\GameManager3\MasterGameList.xml");
                    this.serializers.XmlSerializer.Serialize(gsl, mglPath + "-decrpyt");
                }
                else
                {
                    StatusMessageEvent.Publish($"GetMasterGameList returned null");
                }

            }
            catch (Exception ex)
            {
                StatusMessageEvent.Publish($"Calling GetMasterGameList threw an exception: {ex.Message}");
            }
        }

        private async void GetServiceVersion()
        {
            try
            {
                StatusMessageEvent.Publish("Getting Service Version");
                // Publishes whatever the client returns, and any exception from the call is
                // reported by the catch.
                var version = await this.GameManagerClient.GetServiceVersionAsync();
                StatusMessageEvent.Publish($"Version: {version}");
            }
            catch (Exception ex)
            {
                StatusMessageEvent.Publish($"Calling GetServiceVersion threw an exception: {ex.Message}");
            }
        }

        private void InitializeCommands()
        {
            // Every can-execute check requires a non-null GameManagerClient. ObservesProperty
            // re-runs a check when a watched property raises a change notification. Watching
            // MglSource reacts only to a new collection being assigned, so in-place Add and Remove
            // do not re-run the Count > 0 tests. After such edits, only an explicit
            // RaiseCanExecuteChanged call, as in LoadGameSignature, refreshes them.
            this.CommandGetMasterGameList = new DelegateCommand(
                this.GetMasterGameList,
                () => this.GameManagerClient != null
            ).ObservesProperty(() => this.GameManagerClient);

            this.CommandLoadMasterGameList = new DelegateCommand<string>(
                this.LoadMasterGameListFromGzFile,
                (p) => this.GameManagerClient != null
            ).ObservesProperty(() => this.GameManagerClient);

            this.CommandLoadXmlMasterGameList = new DelegateCommand<string>(
                this.LoadMasterGameListFromXmlFile,
                (p) => this.GameManagerClient != null
            ).ObservesProperty(() => this.GameManagerClient);

            // Commands that save or inspect the list also need it non-empty, so they stay disabled
            // until a load or generation fills it.
            this.CommandOverwriteServiceMgl = new DelegateCommand(
                this.OverwriteServiceMgl,
                () => this.GameManagerClient != null && this.MglSource != null && this.MglSource.Count > 0
            ).ObservesProperty(() => this.GameManagerClient)
             .ObservesProperty(() => this.MglSource);

            this.CommandSaveMglToXml = new DelegateCommand<string>(
                this.SaveMglToXml,
                (p) => this.GameManagerClient != null && this.MglSource != null && this.MglSource.Count > 0
            ).ObservesProperty(() => this.GameManagerClient)
             .ObservesProperty(() => this.MglSource);

            this.CommandSaveMglToTxt = new DelegateCommand<string>(
                this.SaveMglToTxt,
                (p) => this.GameManagerClient != null && this.MglSource != null && this.MglSource.Count > 0
            ).ObservesProperty(() => this.GameManagerClient)
             .ObservesProperty(() => this.MglSource);

            this.CommandCheckMglEntryGuids = new DelegateCommand(
                this.CheckMglEntryGuids,
                () => this.GameManagerClient != null && this.MglSource != null && this.MglSource.Count > 0
            ).ObservesProperty(() => this.GameManagerClient)
             .ObservesProperty(() => this.MglSource);

            this.CommandGenerateMglFromRepo = new DelegateCommand<string>(
                this.GenerateMglFromRepo,
                (p) => this.GameManagerClient != null
            ).ObservesProperty(() => this.GameManagerClient);

            this.CommandDownloadLatestMgl = new DelegateCommand(
                this.DownloadLatestMgl,
                () => this.GameManagerClient != null
            ).ObservesProperty(() => this.GameManagerClient);

            this.CommandClearUserData = new DelegateCommand(
                this.ClearUserData,
                () => this.GameManagerClient != null
            ).ObservesProperty(() => this.GameManagerClient);

            // Saving and removing also require a selection, because SaveGameSignature reads
            // SelectedSignature without a null check.
            this.CommandSaveGameSignature = new DelegateCommand<string>(
                this.SaveGameSignature,
                (s) => this.GameManagerClient != null && this.MglSource != null && this.MglSource.Count > 0 && this.SelectedSignature != null
            ).ObservesProperty(() => this.GameManagerClient)
             .ObservesProperty(() => this.MglSource)
             .ObservesProperty(() => this.SelectedSignature);

            // The check tests SelectedSignature, not the gs argument, so the signature passed from
            // the view may differ from the one whose presence enables the command.
            this.CommandRemoveGameSignature = new DelegateCommand<GameSignature>(
                (gs) => this.RemoveGameSignature(gs),
                (gs) => this.GameManagerClient != null && this.MglSource != null && this.MglSource.Count > 0 && this.SelectedSignature != null
            ).ObservesProperty(() => this.GameManagerClient)
             .ObservesProperty(() => this.MglSource)
             .ObservesProperty(() => this.SelectedSignature);

            this.CommandLoadGameSignature = new DelegateCommand<string>(
                this.LoadGameSignature,
                (s) => this.GameManagerClient != null && this.MglSource != null && this.MglSource.Count > 0
            ).ObservesProperty(() => this.GameManagerClient)
             .ObservesProperty(() => this.MglSource);

            // Creating a signature also needs a non-empty list, so a new session has to load or
            // generate a list first.
            this.CommandCreateGameSignature = new DelegateCommand(
                this.CreateGameSignature,
                () => this.GameManagerClient != null && this.MglSource != null && this.MglSource.Count > 0
            ).ObservesProperty(() => this.GameManagerClient)
             .ObservesProperty(() => this.MglSource);

            this.CommandGetServiceVersion = new DelegateCommand(
                this.GetServiceVersion,
                () => this.GameManagerClient != null
            ).ObservesProperty(() => this.GameManagerClient);
        }

        private void LoadGameSignature(string path)
        {
            StatusMessageEvent.Publish($"Adding signature to MGL from: {path}");
            // Runs without a try block, so an exception from the serializer leaves this method
            // instead of being published as a status message.
            var gs = this.serializers.XmlSerializer.DeserializePath<GameSignature>(path, true);
            if (gs != null && this.MglSource != null)
            {
                // Rejects a signature whose EntryGUID is already in the list and keeps the
                // existing entry, so loading the same file twice adds it only once.
                if (this.MglSource.Any(g => g.EntryGUID == gs.EntryGUID))
                {
                    StatusMessageEvent.Publish("Failed to add signature to MGL, an entry with the same EntryGuid is already in the MGL");
                    return;
                }
                // The signature is added in place, so SharedResources.MasterGameListGuids does not
                // gain its GUID.
                this.MglSource.Add(gs);
                this.SelectedSignature = gs;


                // Needed because the command's can-execute re-runs only on property notifications,
                // not on collection changes.
                this.CommandCheckMglEntryGuids.RaiseCanExecuteChanged();

                StatusMessageEvent.Publish("Successfully added signature to MGL");
            }
            else
            {
                StatusMessageEvent.Publish("Failed to read signature");
            }
        }

        private void OverwriteServiceMgl()
        {
            try
            {
                // save to local machine
                var mglPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Ixtelin\GameManager3\MasterGameList.xml");
                StatusMessageEvent.Publish($"Saving MGL to: {mglPath}");
                var gameSignatureList = new GameSignatureList();
                // ToList copies the current entries, so the saved list is a snapshot of the
                // collection at this moment.
                gameSignatureList.SignatureList = this.MglSource.ToList();
                gameSignatureList.Info = new GameListInfo
                {
                    Version = this.MglVersion,
                    MinimumCompatibleServerVersion = this.MinMglVersion
                };
                // The using block disposes the AES instance once the list has been serialized.
                using (Aes aesAlg = this.CreateAes())
                {
                    this.serializers.CryptoXmlSerializer.Serialize(aesAlg, gameSignatureList, mglPath);
                }
                StatusMessageEvent.Publish($"Done saving MGL");

            }
            catch (Exception ex)
            {
                StatusMessageEvent.Publish($"Calling OverwriteServiceMgl threw an exception: {ex.Message}");
            }
        }

        private void RemoveGameSignature(GameSignature gameSignature)
        {
            try
            {
                // A null argument throws here when DisplayName is read, and the catch reports it.
                StatusMessageEvent.Publish($"Removing Game Signature: {gameSignature.DisplayName} - {gameSignature.EntryGUID}");
                // If the signature is not in the list, Remove returns false, nothing changes and
                // "False" is published.
                bool isRemoved = this.MglSource.Remove(gameSignature);

                if (isRemoved)
                {
                    // The MglSource setter is the only other code that rebuilds this set, so a
                    // removal has to update it by hand to keep it in step.
                    this.SharedResources.MasterGameListGuids.Remove(gameSignature.EntryGUID);
                }

                StatusMessageEvent.Publish(isRemoved.ToString());

                // Reselects the first remaining entry only when the removed one was selected. The
                // result is null if the list is now empty.
                if (isRemoved && this.SelectedSignature == gameSignature)
                {
                    this.SelectedSignature = this.MglSource.FirstOrDefault();
                }

            }
            catch (Exception ex)
            {
                StatusMessageEvent.Publish($"Calling RemoveGameSignature threw an exception: {ex.Message}");
            }
        }

        private void SaveGameSignature(string path)
        {
            // Validation runs before the try block. SelectedSignature is non-null here because the
            // command's can-execute check requires it.
            var hasError = CheckGameSignatureSettings(this.SelectedSignature);
            if (hasError)
            {
                StatusMessageEvent.Publish("============== WARNING ==============\r\nSignature not saved due to errors!");
                return;
            }

            StatusMessageEvent.Publish($"Saving {this.SelectedSignature.DisplayName} signature to {path}");
            try
            {
                var gameSignature = new GameSignature();
                // CopyGameSignatureSettingsForMgl fills a new GameSignature from the selection,
                // and that copy, not the edited instance, is what gets written.
                gameSignature.CopyGameSignatureSettingsForMgl(this.SelectedSignature);
                this.serializers.XmlSerializer.Serialize(gameSignature, path);
                StatusMessageEvent.Publish($"Done saving {this.SelectedSignature.DisplayName} signature to {path}");
            }
            catch (Exception ex)
            {
                StatusMessageEvent.Publish($"Failed to save {this.SelectedSignature.DisplayName} signature to {path}: {ex.Message}");
            }
        }

        private void SaveMglToTxt(string path)
        {
            // Writes a header with the count, then one DisplayName per line. For example, two
            // games produce "Game Names (2 total)" followed by the two names. An empty list writes
            // no file and publishes no message.
            var gameList = this.MglSource.Select(g => g.DisplayName).ToList();
            if (gameList.Count > 0)
            {
                var sb = new StringBuilder();
                sb.AppendLine($"Game Names ({gameList.Count} total)");
                foreach (string gameName in gameList)
                {
                    sb.AppendLine(gameName);
                }
                try
                {
                    // StreamWriter(path) replaces any existing file and is closed by the using
                    // block, even if Write throws.
                    using (TextWriter tw = new StreamWriter(path))
                    {
                        tw.Write(sb.ToString());
                    }
                    StatusMessageEvent.Publish($"Saved MGL game names to the following: {path}");
                }
                catch (Exception ex)
                {
                    StatusMessageEvent.Publish($"Error saving MGL game names to the following ({path}): {ex.Message}");
                }
            }
        }

        private void SaveMglToXml(string path)
        {
            try
            {
                StatusMessageEvent.Publish($"Saving MGL to: {path}");
                var gameSignatureList = new GameSignatureList();
                gameSignatureList.SignatureList = this.MglSource.ToList();
                gameSignatureList.Info = new GameListInfo
                {
                    Version = this.MglVersion,
                    MinimumCompatibleServerVersion = this.MinMglVersion
                };
                // Uses CryptoXmlSerializer with the AES instance from CreateAes, as
                // OverwriteServiceMgl does, so the chosen path gets the same encrypted form as the
                // service file.
                using (Aes aesAlg = this.CreateAes())
                {
                    this.serializers.CryptoXmlSerializer.Serialize(aesAlg, gameSignatureList, path);
                }
                StatusMessageEvent.Publish($"Done saving MGL");

            }
            catch (Exception ex)
            {
                StatusMessageEvent.Publish($"Calling SaveMglToXml threw an exception: {ex.Message}");
            }
        }

        private readonly IGameSignatureHelper gameSignatureHelper;
        private readonly ISerializers serializers;

        /// <summary>
        /// Backing store for MglSource. Outside the constructor, assign the property rather than
        /// this field so the view and SharedResources follow the change.
        /// </summary>
        private ObservableCollection<GameSignature> mglSource;
        private String mglVersion;
        private String minMglVersion;
    }
}
