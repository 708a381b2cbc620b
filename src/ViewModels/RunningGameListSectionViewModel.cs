/*
 * Fetches the games the client reports as running and hands them to the base class through
 * UpdateViewSource. The fetch command is enabled only while a client is set; each call publishes
 * its progress as status messages, replaces the whole collection and selects its first entry.
 */
using System.Collections.ObjectModel;
using System.Linq;
using GameManagerTestAppCore.Models;
using Ixtelin.GameScannerCommon;
using Prism.Commands;
using Prism.Events;

namespace GameManagerTestAppCore.ViewModels
{
    public class RunningGameListSectionViewModel : GameListFilterableViewModelBase
    {
        private ObservableCollection<GameSignature> rglSource;

        public RunningGameListSectionViewModel(ISharedResources sharedResources, IEventAggregator eventAggregator)
            : base(sharedResources, eventAggregator)
        {
            rglSource = new ObservableCollection<GameSignature>();
            UpdateViewSource(rglSource);

            InitializeCommands();
        }

        public DelegateCommand CommandGetRunningGameList { get; private set; }

        public ObservableCollection<GameSignature> RglSource
        {
            get => rglSource;
            set
            {
                SetProperty(ref rglSource, value);
                UpdateViewSource(rglSource);
            }
        }

        /// <summary>
        /// async void, so every failure is caught here and turned into a status message rather than
        /// left to escape the command.
        /// </summary>
        private async void GetRunningGameList()
        {
            try
            {
                StatusMessageEvent.Publish("Calling GetRunningGameList");

                var rglWithPid = await GameManagerClient.GetCurrentRunningGamesListAsync();

                if (rglWithPid != null)
                {
                    StatusMessageEvent.Publish($"Number of games in RGL: {rglWithPid.Count}");

                    foreach (var gameWithPid in rglWithPid)
                    {
                        StatusMessageEvent.Publish($"{gameWithPid.Signature.DisplayName}: PID = {gameWithPid.Pid}");
                    }

                    // Sorted by the signature's DisplayName, then reduced to the signatures alone;
                    // the PIDs appear only in the status messages above. An empty result selects
                    // nothing.
                    RglSource = new ObservableCollection<GameSignature>(rglWithPid.OrderBy(g => g.Signature.DisplayName).Select(g => g.Signature));
                    SelectedSignature = RglSource.FirstOrDefault();
                    return;
                }

                // A null reply leaves the previous list and selection in place.
                StatusMessageEvent.Publish("GetRunningGameList returned null");
            }
            catch (System.Exception exc)
            {
                StatusMessageEvent.Publish("Calling GetRunningGameList threw an exception: " + exc.Message);
            }
        }

        private void InitializeCommands()
        {
            // ObservesProperty re-queries CanExecute whenever GameManagerClient raises a change,
            // so the command follows the client being set or cleared.
            CommandGetRunningGameList = new DelegateCommand(GetRunningGameList, () => GameManagerClient != null)
                .ObservesProperty(() => GameManagerClient);
        }
    }
}
