/*
 * Shows the service's local game list, sorted by display name, and offers commands to fetch or
 * clear that list, clear game settings, save the names to a text file, and start, stop or query a
 * scan. A list arrives either through the overridden LocalGameListXmlUpdated handler or through
 * the fetch command. Both first await GetGameColors, then assign a new sorted collection to
 * LglSource and select its first entry. The LglSource setter passes each new collection to the
 * base class's UpdateViewSource. All seven commands stay disabled while GameManagerClient is null,
 * and each service call reports its start, result or exception text through StatusMessageEvent
 * instead of throwing.
 */
using GameManagerTestAppCore.Models;
using Prism.Commands;
using Prism.Events;
using Prism.Services.Dialogs;
using Ixtelin.GameManagerClientLib;
using Ixtelin.GameScannerCommon;
using Ixtelin.GameScannerCommon.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace GameManagerTestAppCore.ViewModels
{
    public class LocalGameListSectionViewModel : GameSignatureApiTestViewModelBase
    {
        /// <summary>
        /// Backing store for LglSource. The refresh paths replace it with a new collection rather
        /// than editing it, so a change notification is raised on each refresh.
        /// </summary>
        private ObservableCollection<GameSignature> lglSource;

        public LocalGameListSectionViewModel(ISharedResources sharedResources,
                                             IEventAggregator eventAggregator,
                                             ISerializers serializers,
                                             IGameSignatureHelper gameSignatureHelper,
                                             IDialogService dialogService)
            : base(sharedResources, eventAggregator, serializers, gameSignatureHelper, dialogService)
        {
            // Starts with an empty collection and registers it with the base view source, so the
            // view has a source before the first list arrives; the commands are created
            // afterwards.
            lglSource = new ObservableCollection<GameSignature>();
            UpdateViewSource(lglSource);
            InitializeCommands();
        }

        public DelegateCommand CommandClearGameSettings { get; private set; }
        public DelegateCommand CommandClearLocalGameList { get; private set; }
        public DelegateCommand CommandGetLocalGameList { get; private set; }
        /// <summary>
        /// Takes the output file path as its parameter; the can-execute check ignores it.
        /// </summary>
        public DelegateCommand<string> CommandSaveLglToTxt { get; private set; }
        public DelegateCommand CommandStartScan { get; private set; }
        public DelegateCommand CommandStopScan { get; private set; }
        public DelegateCommand CommandGetIsScanning { get; private set; }

        public ObservableCollection<GameSignature> LglSource
        {
            get => lglSource;
            // SetProperty's notification is what CommandSaveLglToTxt observes. UpdateViewSource
            // runs on every assignment, even when SetProperty sees the same reference and raises
            // nothing.
            set
            {
                SetProperty(ref lglSource, value);
                UpdateViewSource(lglSource);
            }
        }

        /// <summary>
        /// The indexer adds or overwrites the color for that entry GUID. RaisePropertyChanged
        /// follows because changing an entry inside the dictionary raises no notification of its
        /// own.
        /// </summary>
        protected override void GameManagerClientOnGameSettingsListUpdatedEvent(object sender, GameSettingsListWithUserIdEventArgs e)
        {
            base.GameManagerClientOnGameSettingsListUpdatedEvent(sender, e);
            GameColors[e.GameSettings.INFO_EntryGUID] = e.GameSettings?.ATT_GameColor;
            RaisePropertyChanged(nameof(GameColors));
        }

        /// <summary>
        /// Colors are awaited before the list is swapped in. For example, signatures "Zeta" and
        /// "Alpha" become LglSource [Alpha, Zeta] with Alpha selected; an empty list leaves
        /// SelectedSignature null through FirstOrDefault.
        /// </summary>
        protected override async void GameManagerClientOnLocalGameListXmlUpdatedEvent(object sender, GameSignatureListEventArgs e)
        {
            base.GameManagerClientOnLocalGameListXmlUpdatedEvent(sender, e);
            await GetGameColors();
            LglSource = new ObservableCollection<GameSignature>(e.GameSignatures.OrderBy(g => g.DisplayName));
            SelectedSignature = LglSource.FirstOrDefault();
        }

        /// <summary>
        /// Only asks the service to remove the entry and reports its result; LglSource is not
        /// edited here.
        /// </summary>
        protected override async void RemoveGameSignature(GameSignature gameSignature)
        {
            try
            {
                StatusMessageEvent.Publish($"Calling RemoveFromLocalGameList: {gameSignature.DisplayName} - {gameSignature.EntryGUID}");
                var result = await GameManagerClient.RemoveGameInLocalGameListAsync(gameSignature);
                StatusMessageEvent.Publish($"Returned: {result}");
            }
            catch (Exception exc)
            {
                StatusMessageEvent.Publish("Calling RemoveFromLocalGameList threw an exception: " + exc.Message);
            }
        }

        /// <summary>
        /// GameColors is reset to an empty dictionary only after the call returns; if the call
        /// throws, the old colors stay.
        /// </summary>
        private async void ClearGameSettings()
        {
            try
            {
                StatusMessageEvent.Publish("Calling ClearGameSettings");
                var result = await GameManagerClient.ClearGameSettingsAsync();
                GameColors = new Dictionary<Guid, string>();
                StatusMessageEvent.Publish($"ClearGameSettings returned: {result}");
            }
            catch (Exception exc)
            {
                StatusMessageEvent.Publish("Calling ClearGameSettings threw an exception: " + exc.Message);
            }
        }

        private async void ClearLocalGameList()
        {
            try
            {
                StatusMessageEvent.Publish("Calling ClearLocalGameList");
                var result = await GameManagerClient.ClearLocalGameListAsync();
                StatusMessageEvent.Publish($"ClearLocalGameList returned: {result}");
            }
            catch (Exception exc)
            {
                StatusMessageEvent.Publish("Calling ClearLocalGameList threw an exception: " + exc.Message);
            }
        }

        /// <summary>
        /// Fetches the list, writes it to an XML file, then refreshes colors and the bound list the
        /// same way the update event does. On null or failure the selection is cleared, while
        /// LglSource keeps its previous contents.
        /// </summary>
        private async void GetLocalGameList()
        {
            try
            {
                StatusMessageEvent.Publish("Calling GetLocalGameList");
                var lglList = await GameManagerClient.GetLocalGameListAsync();

                //Save local game list to XML file
                XmlSerializer serializer = new XmlSerializer(typeof(List<GameSignature>));
                // Written to a fixed path before the null check, so a null result is still
                // serialized. The folder is made when it is missing, and the file is closed even
                // when writing fails; any I/O failure lands in the catch below and leaves the list
                // unchanged.
                Directory.CreateDirectory(@"C:\ProgramData\Ixtelin\GameManager3\Data\testuser");
                using TextWriter WriteFileStream = new StreamWriter(@"C:\ProgramData\Ixtelin\GameManager3\Data\testuser\LocalGameList.xml");
                serializer.Serialize(WriteFileStream, lglList);
                // Closing here releases the file before the awaits below; otherwise the using
                // declaration would hold it open until the method ends.
                WriteFileStream.Close();

                // An empty list takes this branch: the count reads 0, LglSource becomes empty, and
                // FirstOrDefault sets SelectedSignature to null.
                if (lglList != null)
                {
                    //Update GameColors
                    StatusMessageEvent.Publish($"Number of games in LGL: {lglList.Count}");
                    await GetGameColors();
                    LglSource = new ObservableCollection<GameSignature>(lglList.OrderBy(g => g.DisplayName));
                    SelectedSignature = LglSource.FirstOrDefault();
                }
                else
                {
                    StatusMessageEvent.Publish("GetLocalGameList returned null");
                    SelectedSignature = null;
                }
            }
            catch (Exception exc)
            {
                StatusMessageEvent.Publish("Calling GetLocalGameList threw an exception: " + exc.Message);
                SelectedSignature = null;
            }
        }

        private void InitializeCommands()
        {
            // ObservesProperty makes Prism re-run the can-execute check whenever GameManagerClient
            // raises PropertyChanged.
            CommandGetLocalGameList = new DelegateCommand(GetLocalGameList, () => GameManagerClient != null)
            .ObservesProperty(() => GameManagerClient);

            CommandClearLocalGameList = new DelegateCommand(ClearLocalGameList, () => GameManagerClient != null)
            .ObservesProperty(() => GameManagerClient);

            // Also observes LglSource, so the command is re-evaluated when a new list is assigned;
            // with zero games it stays disabled.
            CommandSaveLglToTxt = new DelegateCommand<string>(SaveLglToTxt, p => GameManagerClient != null && LglSource != null && LglSource.Count > 0)
            .ObservesProperty(() => GameManagerClient)
            .ObservesProperty(() => LglSource);

            CommandClearGameSettings = new DelegateCommand(ClearGameSettings, () => GameManagerClient != null)
            .ObservesProperty(() => GameManagerClient);

            CommandStartScan = new DelegateCommand(StartScan, () => GameManagerClient != null)
            .ObservesProperty(() => GameManagerClient);

            CommandStopScan = new DelegateCommand(StopScan, () => GameManagerClient != null)
            .ObservesProperty(() => GameManagerClient);

            CommandGetIsScanning = new DelegateCommand(GetIsScanning, () => GameManagerClient != null)
            .ObservesProperty(() => GameManagerClient);
        }

        /// <summary>
        /// Writes a header and then one display name per line, in LglSource order. For example,
        /// [Alpha, Zeta] produces "Game Names (2 total)", "Alpha", "Zeta". An empty list writes
        /// nothing and publishes no message.
        /// </summary>
        private void SaveLglToTxt(string path)
        {
            //Write to text file
            var rows = LglSource.Select(g => g.DisplayName).ToList();
            if (rows.Count > 0)
            {
                var builder = new StringBuilder();
                builder.AppendLine($"Game Names ({rows.Count} total)");
                foreach (var row in rows)
                {
                    builder.AppendLine(row);
                }

                try
                {
                    // StreamWriter creates the file or overwrites an existing one. A bad or null
                    // path throws into the catch, which reports it.
                    using (TextWriter WriteFileStream = new StreamWriter(path))
                    {
                        WriteFileStream.Write(builder.ToString());
                    }
                    StatusMessageEvent.Publish("Saved LGL game names to the following: " + path);
                }
                catch (Exception exc)
                {
                    StatusMessageEvent.Publish("Error saving LGL game names to the following (" + path + "): " + exc.Message);
                }
            }
        }

        /// <summary>
        /// Forwards to the service and publishes its return value; StopScan and GetIsScanning below
        /// follow the same pattern.
        /// </summary>
        private async void StartScan()
        {
            try
            {
                StatusMessageEvent.Publish("Calling StartScan");
                var result = await GameManagerClient.StartScanAsync();
                StatusMessageEvent.Publish($"StartScan returned: {result}");
            }
            catch (Exception exc)
            {
                StatusMessageEvent.Publish("Calling StartScan threw an exception: " + exc.Message);
            }
        }

        private async void StopScan()
        {
            try
            {
                StatusMessageEvent.Publish("Calling StopScan");
                var result = await GameManagerClient.StopScanAsync();
                StatusMessageEvent.Publish($"StopScan returned: {result}");
            }
            catch (Exception exc)
            {
                StatusMessageEvent.Publish("Calling StopScan threw an exception: " + exc.Message);
            }
        }

        private async void GetIsScanning()
        {
            try
            {
                StatusMessageEvent.Publish("Calling IsScanning");
                var result = await GameManagerClient.IsScanning();
                StatusMessageEvent.Publish($"IsScanning returned: {result}");
            }
            catch (Exception exc)
            {
                StatusMessageEvent.Publish("Calling IsScanning threw an exception: " + exc.Message);
            }
        }
    }
}
