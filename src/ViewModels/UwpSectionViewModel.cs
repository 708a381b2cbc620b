/*
 * Test section for UWP apps on the game manager client: one command fetches the app list, another
 * adds an app passed as the command parameter. Both are enabled only while a client is set, and
 * each call reports its progress and result through status messages. A fetch replaces UwpApps with
 * the list sorted by DisplayName and selects its first app; a null, empty or failed reply leaves
 * no app selected.
 */
namespace GameManagerTestAppCore.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;

    using GameManagerTestAppCore.Events;
    using GameManagerTestAppCore.Models;

    using Ixtelin.GameScannerCommon;

    using Prism.Commands;
    using Prism.Events;

    /// <summary>
    /// The UWP section viewmodel.
    /// </summary>
    public class UwpSectionViewModel : HubClientViewModelBase
    {
        private UwpAppInfo selectedUwpApp;

        private ObservableCollection<UwpAppInfo> uwpApps;

        /// <summary>
        /// Initializes a new instance of the <see cref="UwpSectionViewModel"/> class.
        /// </summary>
        /// <param name="sharedResources">
        /// The Shared Resources.
        /// </param>
        /// <param name="eventAggregator">
        /// The event Aggregator.
        /// </param>
        public UwpSectionViewModel(ISharedResources sharedResources, IEventAggregator eventAggregator) : base(sharedResources, eventAggregator)
        {
            // Unlike the game list sections, the collection is only stored here; no view source is
            // set up.
            uwpApps = new ObservableCollection<UwpAppInfo>();

            InitializeCommands();
        }

        /// <summary>
        /// Gets the add uwp app to db command.
        /// </summary>
        public DelegateCommand<UwpAppInfo> CommandAddUwpApp { get; private set; }

        /// <summary>
        /// Gets the get uwp apps command.
        /// </summary>
        public DelegateCommand CommandGetUwpApps { get; private set; }
        
        /// <summary>
        /// Gets or sets the selected uwp app.
        /// </summary>
        public UwpAppInfo SelectedUwpApp
        {
            get => selectedUwpApp;
            set => SetProperty(ref this.selectedUwpApp, value);
        }

        /// <summary>
        /// Gets or sets the uwp apps.
        /// </summary>
        public ObservableCollection<UwpAppInfo> UwpApps
        {
            get => uwpApps;
            set => SetProperty(ref uwpApps, value);
        }

        /// <summary>
        /// The app is passed to the service unchanged; the return value is only published.
        /// </summary>
        private async void AddUwpApp(UwpAppInfo app)
        {
            try
            {
                StatusMessageEvent.Publish("Calling AddUwpApp");

                var result = await GameManagerClient.AddUwpAppAsync(app);

                StatusMessageEvent.Publish($"AddUwpApp returned: {result}");
            }
            catch (Exception exc)
            {
                StatusMessageEvent.Publish("Calling AddUwpApp threw an exception: " + exc.Message);
            }
        }

        /// <summary>
        /// async void, so it catches every exception itself instead of letting it escape the
        /// command.
        /// </summary>
        private async void GetUwpApps()
        {
            try
            {
                StatusMessageEvent.Publish("Calling GetUwpApps");

                var list = await GameManagerClient.GetUwpAppsAsync();

                if (list != null)
                {
                    StatusMessageEvent.Publish($"Number of UWP Apps: {list.Count}");

                    // An empty list selects nothing.
                    UwpApps = new ObservableCollection<UwpAppInfo>(list.OrderBy(g => g.DisplayName));
                    SelectedUwpApp = UwpApps.FirstOrDefault();
                    return;
                }

                StatusMessageEvent.Publish("GetUwpApps returned null");
                // A null reply keeps the previous UwpApps but clears the selection, as the catch
                // below also does.
                SelectedUwpApp = null;
            }
            catch (Exception exc)
            {
                StatusMessageEvent.Publish("Calling GetUwpApps threw an exception: " + exc.Message);
                SelectedUwpApp = null;
            }
        }

        private void InitializeCommands()
        {
            CommandGetUwpApps = new DelegateCommand(GetUwpApps, () => GameManagerClient != null)
                .ObservesProperty(() => GameManagerClient);

            // CanExecute also rejects a null app; it is re-queried when GameManagerClient or
            // SelectedUwpApp raises a change, so a change of selection re-checks the parameter.
            CommandAddUwpApp = new DelegateCommand<UwpAppInfo>(AddUwpApp, a => GameManagerClient != null && a != null)
                .ObservesProperty(() => GameManagerClient)
                .ObservesProperty(() => SelectedUwpApp);
        }
    }
}
