/*
 * Test section for a user's game list on the game manager client: commands fetch, clear and add to
 * the list, clear game settings and save the list's names to a text file, and the base class's
 * remove action is overridden to call the service. Client events handled through base overrides
 * keep the shown list and the per-game color map current. Every command is enabled only while a
 * client is set, each service call reports through status messages, and a newly loaded list always
 * replaces UglSource, sorted by DisplayName, with its first game selected.
 */
namespace GameManagerTestAppCore.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Xml.Serialization;

    using Ixtelin.GameManagerClientLib;
    using GameManagerTestAppCore.Events;
    using GameManagerTestAppCore.Models;

    using Ixtelin.GameScannerCommon;
    using Ixtelin.GameScannerCommon.Common;

    using Prism.Commands;
    using Prism.Events;
    using Prism.Services.Dialogs;

    /// <summary>
    /// The UserGameList viewmodel.
    /// </summary>
    public class UserGameListSectionViewModel : GameSignatureApiTestViewModelBase
    {
        private ObservableCollection<GameSignature> uglSource;

        /// <summary>
        /// Initializes a new instance of the <see cref="UserGameListSectionViewModel"/> class.
        /// </summary>
        /// <param name="sharedResources">
        /// The shared Resources.
        /// </param>
        /// <param name="eventAggregator">
        /// The event Aggregator.
        /// </param>
        /// <param name="serializers">
        /// The serializers.
        /// </param>
        /// <param name="gameSignatureHelper">
        /// The game Signature Helper.
        /// </param>
        public UserGameListSectionViewModel(
            ISharedResources sharedResources,
            IEventAggregator eventAggregator,
            ISerializers serializers,
            IGameSignatureHelper gameSignatureHelper,
            IDialogService dialogService)
            : base(sharedResources, eventAggregator, serializers, gameSignatureHelper, dialogService)
        {
            uglSource = new ObservableCollection<GameSignature>();
            // Set directly on the base view source, since the field assignment above skips the
            // UglSource setter that would do it.
            UpdateViewSource(uglSource);

            InitializeCommands();
        }

        /// <summary>
        /// Gets the add game command.
        /// </summary>
        public DelegateCommand<string> CommandAddGame { get; private set; }

        /// <summary>
        /// Gets the clear game settings command.
        /// </summary>
        public DelegateCommand CommandClearGameSettings { get; private set; }

        /// <summary>
        /// Gets the clear user game list command.
        /// </summary>
        public DelegateCommand CommandClearUserGameList { get; private set; }

        /// <summary>
        /// Gets the get user game list command.
        /// </summary>
        public DelegateCommand CommandGetUserGameList { get; private set; }

        /// <summary>
        /// Gets the save ugl to txt command.
        /// </summary>
        public DelegateCommand<string> CommandSaveUglToTxt { get; private set; }

        /// <summary>
        /// Gets or sets the ugl source.
        /// </summary>
        public ObservableCollection<GameSignature> UglSource
        {
            get => uglSource;

            set
            {
                this.SetProperty(ref this.uglSource, value);
                // Each replacement is passed to UpdateViewSource too, keeping the base in step
                // with the new collection.
                this.UpdateViewSource(this.uglSource);
            }
        }

        protected override void GameManagerClientOnGameSettingsListUpdatedEvent(object sender, GameSettingsListWithUserIdEventArgs e)
        {
            base.GameManagerClientOnGameSettingsListUpdatedEvent(sender, e);

            // Sets or overwrites the color for the updated game in place; a null color is stored
            // as null, which GameSignatureBorderBrushConverter maps to its FallbackColor.
            GameColors[e.GameSettings.INFO_EntryGUID] = e.GameSettings?.ATT_GameColor;
            // Changing the dictionary's contents raises no notification, so the property change is
            // raised by hand to make bindings on GameColors read it again.
            RaisePropertyChanged(nameof(GameColors));
        }

        protected override async void GameManagerClientOnUserGameListXmlUpdatedEvent(object sender, GameSignatureListWithUserIdEventArgs e)
        {
            base.GameManagerClientOnUserGameListXmlUpdatedEvent(sender, e);

            // The color map is refreshed first, so the list below is only replaced after that call
            // has finished.
            await GetGameColors();

            UglSource = new ObservableCollection<GameSignature>(e.GameSignatures.OrderBy(g => g.DisplayName));
            SelectedSignature = UglSource.FirstOrDefault();
        }

        /// <summary>
        /// Only reports the result; the shown list is not changed here.
        /// </summary>
        protected override async void RemoveGameSignature(GameSignature gameSignature)
        {
            try
            {
                StatusMessageEvent.Publish($"Calling RemoveFromUserGameList: {gameSignature.DisplayName} - {gameSignature.EntryGUID}");

                var result = await GameManagerClient.RemoveGameInUserGameListAsync(gameSignature);

                StatusMessageEvent.Publish($"Returned: {result}");
            }
            catch (Exception exc)
            {
                StatusMessageEvent.Publish("Calling RemoveFromUserGameList threw an exception: " + exc.Message);
            }
        }

        private async void AddGame(string path)
        {
            try
            {
                StatusMessageEvent.Publish("Calling AddGame: " + path);

                // Only LaunchExe is set, from the command parameter; every other field keeps its
                // default.
                var gameSignature = new GameSignature
                                        {
                                            LaunchExe = path
                                        };

                // The service's return code is only published, not checked.
                var returnCode = await GameManagerClient.AddGameToUserGameListAsync(gameSignature);

                StatusMessageEvent.Publish($"AddGame returned: {returnCode}");
            }
            catch (Exception exc)
            {
                StatusMessageEvent.Publish("Calling AddGame threw an exception: " + exc.Message);
            }
        }

        private async void ClearGameSettings()
        {
            try
            {
                StatusMessageEvent.Publish("Calling ClearGameSettings");

                var returnCode = await GameManagerClient.ClearGameSettingsAsync();

                // The local colors are reset only after the service call returns; if it throws,
                // the old map stays.
                GameColors = new Dictionary<Guid, string>();

                StatusMessageEvent.Publish($"ClearGameSettings returned: {returnCode}");
            }
            catch (Exception exc)
            {
                StatusMessageEvent.Publish("Calling ClearGameSettings threw an exception: " + exc.Message);
            }
        }

        private async void ClearUserGameList()
        {
            try
            {
                StatusMessageEvent.Publish("Calling ClearUserGameList");

                // Leaves UglSource as it is; only the service's return code is reported.
                var returnCode = await GameManagerClient.ClearUserGameListAsync();

                StatusMessageEvent.Publish($"ClearUserGameList returned: {returnCode}");
            }
            catch (Exception exc)
            {
                StatusMessageEvent.Publish("Calling ClearUserGameList threw an exception: " + exc.Message);
            }
        }

        /// <summary>
        /// async void like the other command handlers, so it catches every exception itself rather
        /// than let it leave the command.
        /// </summary>
        private async void GetUserGameList()
        {
            try
            {
                StatusMessageEvent.Publish("Calling GetUserGameList");

                var uglList = await GameManagerClient.GetUserGameListAsync();
                // The reply is written to the XML file before the null check, and a failure while
                // writing skips the display and lands in the catch below, which clears the
                // selection.
                XmlSerializer sWriter = new XmlSerializer(typeof(List<GameSignature>));
                // The folder is made when it is missing, and the file is closed even when writing
                // fails.
                Directory.CreateDirectory(@"C:\ProgramData\Ixtelin\GameManager3\Data\testuser");
                using TextWriter textWriter = new StreamWriter(@"C:\ProgramData\Ixtelin\GameManager3\Data\testuser\UserGameList.xml");
                sWriter.Serialize(textWriter, uglList);
                textWriter.Close();

                if (uglList != null)
                {
                    StatusMessageEvent.Publish($"Number of games in UGL: {uglList.Count}");

                    await GetGameColors();

                    UglSource = new ObservableCollection<GameSignature>(uglList.OrderBy(g => g.DisplayName));
                    SelectedSignature = UglSource.FirstOrDefault();
                    return;
                }

                StatusMessageEvent.Publish("GetUserGameList returned null");
                // A null reply clears the selection but keeps the previous UglSource.
                SelectedSignature = null;
            }
            catch (Exception exc)
            {
                StatusMessageEvent.Publish("Calling GetUserGameList threw an exception: " + exc.Message);
                SelectedSignature = null;
            }
        }

        private void InitializeCommands()
        {
            CommandGetUserGameList = new DelegateCommand(GetUserGameList, () => GameManagerClient != null)
                .ObservesProperty(() => GameManagerClient);

            CommandClearUserGameList = new DelegateCommand(ClearUserGameList, () => GameManagerClient != null)
                .ObservesProperty(() => GameManagerClient);

            // The path parameter is not checked, so a null or empty path still enables the
            // command.
            CommandAddGame = new DelegateCommand<string>(AddGame, p => GameManagerClient != null)
                .ObservesProperty(() => GameManagerClient);

            // Needs a non-empty list as well; the check reruns when UglSource is replaced, not
            // when items change inside the same collection.
            CommandSaveUglToTxt = new DelegateCommand<string>(SaveUglToTxt, p => GameManagerClient != null && UglSource != null && UglSource.Count > 0)
                .ObservesProperty(() => GameManagerClient)
                .ObservesProperty(() => UglSource);

            CommandClearGameSettings = new DelegateCommand(ClearGameSettings, () => GameManagerClient != null)
                .ObservesProperty(() => GameManagerClient);
        }

        private void SaveUglToTxt(string path)
        {
            // Names are written in UglSource's order, which is sorted by DisplayName whenever the
            // list is loaded.
            var gameNames = UglSource.Select(g => g.DisplayName).ToList();
            // An empty list writes no file and publishes nothing.
            if (gameNames.Count > 0)
            {
                var sb = new StringBuilder();
                // For three games the file has four lines: "Game Names (3 total)" and then one
                // name per line.
                sb.AppendLine($"Game Names ({gameNames.Count} total)");
                foreach (var name in gameNames)
                {
                    sb.AppendLine(name);
                }

                try
                {
                    // StreamWriter replaces an existing file at the path; a bad or null path
                    // throws inside the try and is reported as a status message.
                    using (TextWriter sw = new StreamWriter(path))
                    {
                        sw.Write(sb.ToString());
                    }

                    StatusMessageEvent.Publish("Saved UGL game names to the following: " + path);
                }
                catch (Exception exc)
                {
                    StatusMessageEvent.Publish($"Error saving UGL game names to the following ({path}): {exc.Message}");
                }
            }
        }
    }
}
