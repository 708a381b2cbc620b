/*
 * Compares game signatures keyed by EntryGUID from three sources: a staging set, loaded from a
 * gzip master game list file or downloaded page by page from the server; a production set, loaded
 * from a file; and the shared master game list (MGL). The user can select the differences and
 * upload them. Each load fills its dictionary, then a refresh rebuilds the MGL lookup and
 * recomputes the sorted difference lists. Selecting the first entry of each list runs its
 * selected-item setter, which fills the difference text built by GetDifferences through
 * reflection. Selected staging entries can be sent as game info updates or pushed to production in
 * rounds of BatchSize, using credentials from a login dialog. The long operations share IsWorking
 * and RequestCancelOperation: each sets IsWorking for its run, the commands observe it, and a
 * cancel stops new pages or uploads while work already started finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Controls;
using Prism.Commands;
using Prism.Events;
using Prism.Services.Dialogs;
using Ixtelin.GameManagerClientLib;
using Ixtelin.GameScannerCommon;
using GameManagerTestAppCore.Models;
using System.Threading.Tasks;
namespace GameManagerTestAppCore.ViewModels
{
    /// <summary>
    /// The comparison sets, the lookup built from the master list and the selection setters below
    /// all share state. GameManagerClient, SharedResources and StatusMessageEvent, used throughout,
    /// come from the base class.
    /// </summary>
    public class EgidMglUpdateSectionViewModel : HubClientViewModelBase
    {

        #region Private Fields

        /// <summary>
        /// Number of uploads started per round. Each round is awaited in full before the next
        /// starts, so one run never has more than this many requests open at once.
        /// </summary>
        private const int BatchSize = 10;
        /// <summary>
        /// Filter string passed unchanged to every page request of the download.
        /// </summary>
        private const string InMglFilter = @"include_in_mgl=1";
        /// <summary>
        /// Page size for the download, and also its stop test: a page with fewer entries ends the
        /// loop.
        /// </summary>
        private const int Limit = 100;

        /// <summary>
        /// Shows the login dialog that GetUserNameAndPassword relies on.
        /// </summary>
        private readonly IDialogService dialogService;
        /// <summary>
        /// Property names that GetDifferences leaves out of every comparison; the constructor fills
        /// it.
        /// </summary>
        private HashSet<string> ignoredProperties;
        private bool isWorking;
        /// <summary>
        /// Result of the last download, keyed by EntryGUID. After a download it is the same
        /// dictionary object as stageMGLSet.
        /// </summary>
        private Dictionary<Guid, GameSignature> mglGameInfoSets;
        /// <summary>
        /// Staging entries keyed by EntryGUID, from a file load or a download; null until one of
        /// them runs.
        /// </summary>
        private Dictionary<Guid, GameSignature> stageMGLSet;
        /// <summary>
        /// Production entries keyed by EntryGUID from a file load; null until one runs. The
        /// selection setters and RefreshData test these for null to tell what has been loaded.
        /// </summary>
        private Dictionary<Guid, GameSignature> prodMGLSet;
        /// <summary>
        /// The master game list keyed by EntryGUID. It is rebuilt at each refresh, so changes to
        /// the shared list show only after a refresh.
        /// </summary>
        private Dictionary<Guid, GameSignature> mglLookup;
        /// <summary>
        /// The dialog's PasswordBox itself is kept, and its Password is read at each request rather
        /// than stored as a string.
        /// </summary>
        private PasswordBox password;
        private string productionAndMglDifferences;
        private ObservableCollection<GameSignature> productionDifferentThanMgl;
        private GameSignature productionDifferentThanMglSelectedItem;
        private GameSignature productionDifferentThanMglSignature;
        private GameSignature mglDifferentThanProductionSignature;
        /// <summary>
        /// Guards requestCancelOperation; all reads and writes go through RequestCancelOperation.
        /// </summary>
        private ReaderWriterLockSlim cancelLock = new ReaderWriterLockSlim();
        private bool requestCancelOperation;
        private string stagingAndMglDifferences;
        private string stagingAndProductionDifferences;
        private ObservableCollection<SelectableData<GameSignature>> stagingDifferentThanMgl;
        private SelectableData<GameSignature> stagingDifferentThanMglSelectedItem;
        private GameSignature stagingDifferentThanMglSignature;
        private GameSignature mglDifferentThanStagingSignature;
        private ObservableCollection<SelectableData<GameSignature>> stagingDifferentThanProduction;
        private SelectableData<GameSignature> stagingDifferentThanProductionSelectedItem;
        private SelectableData<GameSignature> productionDifferentThanStagingSelectedItem;
        private string userName;

        #endregion Private Fields

        /// <summary>
        /// The lists start empty rather than null, so bindings and the Any() tests in the
        /// can-execute checks always have a collection to read.
        /// </summary>
        public EgidMglUpdateSectionViewModel(
            ISharedResources sharedResources, IEventAggregator eventAggregator, IDialogService dialogService)
            : base(sharedResources, eventAggregator)
        {
            this.dialogService = dialogService;
            this.stagingDifferentThanMgl = new ObservableCollection<SelectableData<GameSignature>>();
            this.productionDifferentThanMgl = new ObservableCollection<GameSignature>();
            this.stagingDifferentThanProduction = new ObservableCollection<SelectableData<GameSignature>>();
            this.ignoredProperties = new HashSet<string>
            {
                "TestLevel",
            };

            this.InitializeCommands();
        }

        public DelegateCommand CommandRefreshData { get; private set; }

        public DelegateCommand CommandCancelOperation { get; private set; }

        public DelegateCommand CommandChangePassword { get; private set; }

        public DelegateCommand CommandClearMglFlagProduction { get; private set; }

        public DelegateCommand CommandClearMglFlagStaging { get; private set; }

        public DelegateCommand CommandDownloadAllMglGameInfoSets { get; private set; }

        public DelegateCommand<string> CommandLoadStageMasterGameList { get; private set; }
        public DelegateCommand<string> CommandLoadProdMasterGameList { get; private set; }
        public DelegateCommand CommandGetIncorrectMglFlagProduction { get; private set; }

        public DelegateCommand CommandGetIncorrectMglFlagStaging { get; private set; }

        public DelegateCommand CommandPushStagingToProduction { get; private set; }

        public DelegateCommand CommandUpdateSelectedGameInfos { get; private set; }

        /// <summary>
        /// Set by each long operation for its run and cleared in its finally block. Most commands
        /// observe it, so they are disabled meanwhile.
        /// </summary>
        public bool IsWorking
        {
            get
            {
                return this.isWorking;
            }

            set
            {
                this.SetProperty(ref this.isWorking, value);
            }
        }

        public string ProductionAndMglDifferences { get { return this.productionAndMglDifferences; } set { this.SetProperty(ref this.productionAndMglDifferences, value); } }

        public ObservableCollection<GameSignature> ProductionDifferentThanMgl
        {
            get { return this.productionDifferentThanMgl; }
            set { this.SetProperty(ref this.productionDifferentThanMgl, value); }
        }

        /// <summary>
        /// The item is stored only if its EntryGUID is in the production set; otherwise the
        /// selection becomes null. With a null value or no production set, the stored selection is
        /// left as it was.
        /// </summary>
        public GameSignature ProductionDifferentThanMglSelectedItem
        {
            get
            {
                return this.productionDifferentThanMglSelectedItem;
            }
            set
            {
                if (value != null && this.prodMGLSet != null)
                {
                    if (this.prodMGLSet.ContainsKey(value.EntryGUID))
                    {
                        this.SetProperty(ref this.productionDifferentThanMglSelectedItem, value);
                    }
                    else
                    {
                        this.SetProperty(ref this.productionDifferentThanMglSelectedItem, null);
                    }
                }


                // When both the production and the MGL entries exist, the MGL comparison runs
                // second and replaces the text written by the first.
                if (value != null && this.mglLookup != null)
                {
                    // Find value in prod set
                    GameSignature prodValue;
                    if (this.prodMGLSet.TryGetValue(value.EntryGUID, out prodValue))
                    {
                        this.ProductionDifferentThanMglSignature = prodValue;
                        this.ProductionAndMglDifferences = this.GetDifferences(prodValue, value, "MGL", "Production");
                    }

                    GameSignature mglValue;
                    if (mglLookup.TryGetValue(value.EntryGUID, out mglValue))
                    {
                        this.MglDifferentThanProductionSignature = mglValue;
                        ProductionAndMglDifferences = GetDifferences(mglValue, value, "MGL", "Production");
                    }
                }
            }
        }

        public GameSignature ProductionDifferentThanMglSignature
        {
            get
            {
                return this.productionDifferentThanMglSignature;
            }

            set
            {
                this.SetProperty(ref this.productionDifferentThanMglSignature, value);
            }
        }

        public GameSignature MglDifferentThanProductionSignature
        {
            get
            {
                return this.mglDifferentThanProductionSignature;
            }

            set
            {
                this.SetProperty(ref this.mglDifferentThanProductionSignature, value);
            }
        }

       

        public bool RequestCancelOperation
        {
            get
            {
                try
                {
                    this.cancelLock.EnterReadLock();
                    return this.requestCancelOperation;
                }
                finally
                {
                    this.cancelLock.ExitReadLock();
                }
            }

            private set
            {
                try
                {
                    this.cancelLock.EnterWriteLock();
                    this.requestCancelOperation = value;
                }
                finally
                {
                    this.cancelLock.ExitWriteLock();
                    // Raised after ExitWriteLock. The lock uses the default no-recursion policy,
                    // so a handler that read the getter on the same thread while the write lock
                    // was held would throw.
                    this.RaisePropertyChanged();
                }
            }
        }

        public DelegateCommand<object> SelectItemsCommand { get; private set; }

        public string StagingAndMglDifferences { get { return this.stagingAndMglDifferences; } private set { this.SetProperty(ref this.stagingAndMglDifferences, value); } }

        public string StagingAndProductionDifferences { get { return this.stagingAndProductionDifferences; } set { this.SetProperty(ref this.stagingAndProductionDifferences, value); } }

        public ObservableCollection<SelectableData<GameSignature>> StagingDifferentThanMgl
        {
            get { return this.stagingDifferentThanMgl; }
            set { this.SetProperty(ref this.stagingDifferentThanMgl, value); }
        }

        /// <summary>
        /// Same rule as the production selection: stored only if the key is in the staging set,
        /// cleared otherwise, and unchanged when the value or the staging set is null.
        /// </summary>
        public SelectableData<GameSignature> StagingDifferentThanMglSelectedItem
        {
            get
            {
                return this.stagingDifferentThanMglSelectedItem;
            }
            set
            {
                if (value != null && this.stageMGLSet != null)
                {
                    if (this.stageMGLSet.ContainsKey(value.Data.EntryGUID))
                    {
                        this.SetProperty(ref this.stagingDifferentThanMglSelectedItem, value);
                    }
                    else
                    {
                        this.SetProperty(ref this.stagingDifferentThanMglSelectedItem, null);
                    }
                }


                // The staging comparison pairs value.Data with the staging entry of the same key,
                // so for an item taken from the staging set both sides are the same entry. When
                // the key is also in the MGL, the staging-against-MGL text replaces that result.
                if (value != null && this.mglLookup != null)
                {
                    // Find value in staging set
                    GameSignature stageValue;
                    if (this.stageMGLSet.TryGetValue(value.Data.EntryGUID, out stageValue))
                    {
                        this.StagingDifferentThanMglSignature = stageValue;
                        this.StagingAndMglDifferences = this.GetDifferences(value.Data, stageValue, "MGL", "Staging");
                    }

                    GameSignature mglValue;
                    if (mglLookup.TryGetValue(value.Data.EntryGUID, out mglValue))
                    {
                        this.MglDifferentThanStagingSignature = mglValue;
                        // Example: DisplayName "A" in staging and "B" in the MGL gives
                        // "Differences: DisplayName: Staging = "A", MGL = "B"".
                        this.StagingAndMglDifferences = GetDifferences(value.Data, mglValue, "Staging", "MGL");
                    }
                }
            }
        }

       

        public GameSignature StagingDifferentThanMglSignature
        {
            get
            {
                return this.stagingDifferentThanMglSignature;
            }

            set
            {
                this.SetProperty(ref this.stagingDifferentThanMglSignature, value);
            }
        }

        public GameSignature MglDifferentThanStagingSignature
        {
            get
            {
                return this.mglDifferentThanStagingSignature;
            }

            set
            {
                this.SetProperty(ref this.mglDifferentThanStagingSignature, value);
            }
        }

        public ObservableCollection<SelectableData<GameSignature>> StagingDifferentThanProduction
        {
            get { return this.stagingDifferentThanProduction; }
            set { this.SetProperty(ref this.stagingDifferentThanProduction, value); }
        }

        /// <summary>
        /// Unlike the MGL selections, the value is stored without checking either set, and a null
        /// value clears it.
        /// </summary>
        public SelectableData<GameSignature> StagingDifferentThanProductionSelectedItem
        {
            get
            {
                return this.stagingDifferentThanProductionSelectedItem;
            }

            set
            {
                this.SetProperty(ref this.stagingDifferentThanProductionSelectedItem, value);

                if (value != null)
                {
                    GameSignature stageValue;
                    if (this.stageMGLSet != null && this.stageMGLSet.TryGetValue(value.Data.EntryGUID, out stageValue))
                    {
                        this.StagingAndProductionDifferences = this.GetDifferences(stageValue, value.Data, "Staging", "Production");
                    }

                    GameSignature prodValue;
                    // Setting ProductionDifferentThanStagingSelectedItem runs its own setter,
                    // which writes StagingAndProductionDifferences from the staging side. The next
                    // line then replaces that text with value.Data compared against the production
                    // entry.
                    if (this.prodMGLSet != null && this.prodMGLSet.TryGetValue(value.Data.EntryGUID, out prodValue))
                    {
                        this.ProductionDifferentThanStagingSelectedItem = new SelectableData<GameSignature>(prodValue);
                        this.StagingAndProductionDifferences = this.GetDifferences(value.Data, prodValue, "Staging", "Production");
                    }
                }
            }
        }

        /// <summary>
        /// Compares a production entry with the staging entry of the same key. When no staging set
        /// is loaded, the text is left as it was.
        /// </summary>
        public SelectableData<GameSignature> ProductionDifferentThanStagingSelectedItem
        {
            get
            {
                return productionDifferentThanStagingSelectedItem;
            }

            set
            {
                this.SetProperty(ref productionDifferentThanStagingSelectedItem, value);

                if (value != null && this.stageMGLSet != null)
                {
                    GameSignature stageValue;
                    if (this.stageMGLSet.TryGetValue(value.Data.EntryGUID, out stageValue))
                    {
                        this.StagingAndProductionDifferences = this.GetDifferences(stageValue, value.Data, "Staging", "Production");
                    }
                }
            }
        }

        public DelegateCommand<object> UnselectItemsCommand { get; private set; }

        #region Private Methods


        /// <summary>
        /// Forces the login dialog even when credentials are stored. The returned flag is not used,
        /// so Cancel simply clears the stored credentials.
        /// </summary>
        private async void ChangePassword()
        {
            this.GetUserNameAndPassword(true);
        }

        /// <summary>
        /// Sets Selected on every wrapper in the collection. The typed branches cover collections
        /// such as this class's own ObservableCollections; a non-generic IList is filtered with
        /// OfType, so elements of other types are skipped. Other argument types are ignored. Any
        /// exception ends the loop silently, and items already visited keep the new value.
        /// </summary>
        private void DoSelectItems(object collection, bool value)
        {
            try
            {
                if (collection is IList<SelectableData<GameSignature>> list)
                {
                    foreach (var data in list)
                    {
                        data.Selected = value;
                    }
                }
                else if (collection is IEnumerable<SelectableData<GameSignature>> enumerable)
                {
                    foreach (var data in enumerable)
                    {
                        data.Selected = value;
                    }
                }
                else if (collection is IList list2)
                {
                    foreach (SelectableData<GameSignature> signature in list2.OfType<SelectableData<GameSignature>>())
                    {
                        signature.Selected = value;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Pages through the staging game infos that belong in the MGL, Limit a request, until a
        /// page comes back short or cancel is asked, then compares them with the MGL as the staging
        /// set, as a loaded staging file is.
        /// </summary>
        private async void DownloadAllMglGameInfoSets()
        {
            // IsWorking disables the other commands and enables cancel. The cancel flag is cleared
            // so that a request left from before does not stop this run at once.
            this.IsWorking = true;
            this.RequestCancelOperation = false;

            try
            {
                // Without credentials nothing is downloaded, and the finally block resets both
                // flags.
                if (GetUserNameAndPassword(false))
                {
                    // A fresh dictionary each run, so entries from an earlier download do not
                    // carry over.
                    this.mglGameInfoSets = new Dictionary<Guid, GameSignature>();
                    var offset = 0;
                    List<GameSignature> page;
                    do
                    {
                        // A null PasswordBox sends a null password.
                        page = await this.GameManagerClient.GetGameInfosAsync(this.userName, this.password?.Password, InMglFilter, offset, Limit);
                        foreach (var gameInfo in page)
                        {
                            // Indexer assignment, so an EntryGUID seen on two pages keeps the
                            // later copy instead of throwing.
                            this.mglGameInfoSets[gameInfo.EntryGUID] = gameInfo;
                        }

                        this.StatusMessageEvent.Publish($"Downloaded {page.Count} MGL game infos from offset {offset}");
                        // Example: if the server returns full pages, 250 entries arrive as 100,
                        // 100 and 50 at offsets 0, 100 and 200, and the 50 ends the loop. With
                        // exactly 200 entries, a third request at offset 200 returns 0 and ends
                        // it.
                        offset += Limit;
                    }
                    while (page.Count == Limit && !RequestCancelOperation);

                    this.StatusMessageEvent.Publish($"Downloaded {this.mglGameInfoSets.Count} MGL game infos in all");
                    // Cancel is tested only after a whole page, and the entries gathered so far
                    // still become the staging set and are compared.
                    this.stageMGLSet = this.mglGameInfoSets;
                    RefreshStageDataV2(this.stageMGLSet);
                }
            }
            catch (Exception ex)
            {
                this.StatusMessageEvent.Publish("Error downloading MGL game infos: " + ex.Message);
            }
            finally
            {
                this.IsWorking = false;
                this.RequestCancelOperation = false;
            }
        }

        /// <summary>
        /// Builds a text listing the public instance properties that differ between two objects.
        /// Properties are matched by name, so the two objects may be of different types, and the
        /// labels name each side in the output. If either object is null, only the "Differences: "
        /// prefix comes back. The prefix has no line break, so the first difference follows it on
        /// the same line.
        /// </summary>
        private string GetDifferences(object source, object comparer, string sourceName, string comparerName)
        {
            // Get all properties of the object
            var stringBuilder = new StringBuilder("Differences: ");
            if (source == null || comparer == null)
            {
                return stringBuilder.ToString();
            }

            var sourceType = source.GetType();
            var comparerType = comparer.GetType();

            // Iterate through all properties
            foreach (var sourceProp in sourceType.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!this.ignoredProperties.Contains(sourceProp.Name))
                {
                    // Check if the comparer has the same property
                    var comparerProp = comparerType.GetProperty(sourceProp.Name);
                    if (comparerProp != null)
                    {
                        // Compare the values of the properties
                        var sourceValue = sourceProp.GetValue(source);
                        var comparerValue = comparerProp.GetValue(comparer);

                        // Checks to see if the values are not equal
                        if (!Equals(sourceValue, comparerValue))
                        {
                            // Checks to see if the values are empty strings, don't log if both are empty IUD-65166
                            if (!(sourceProp.PropertyType == typeof(string)
                            && comparerProp.PropertyType == typeof(string)
                            && string.IsNullOrEmpty((string)sourceValue)
                            && string.IsNullOrEmpty((string)comparerValue)))
                            {
                                // A string is not an ICollection, so strings always take the
                                // single-line branch below, while arrays and lists take the
                                // collection branch.
                                var sourceCollection = sourceValue as ICollection;
                                var comparerCollection = comparerValue as ICollection;

                                // If a value is a collection, iterate through both and compare each index
                                if (sourceCollection != null || comparerCollection != null)
                                {
                                    //Don't Log if both lists are empty or null
                                    if ((sourceCollection != null && sourceCollection.Count > 0) || (comparerCollection != null && comparerCollection.Count > 0))
                                    {
                                        stringBuilder.AppendLine($"{sourceProp.Name} (collection):");

                                        if (sourceCollection != null)
                                        {
                                            stringBuilder.AppendLine($"{sourceName}: Count = {sourceCollection.Count}");
                                            foreach (var item in sourceCollection)
                                            {
                                                stringBuilder.AppendLine($"{item}");
                                            }
                                        }
                                        else
                                        {
                                            stringBuilder.AppendLine($"{sourceName}: Null");
                                        }

                                        if (comparerCollection != null)
                                        {
                                            stringBuilder.AppendLine($"{comparerName}: Count = {comparerCollection.Count}");
                                            foreach (var item in comparerCollection)
                                            {
                                                stringBuilder.AppendLine($"{item}");
                                            }
                                        }
                                        else
                                        {
                                            stringBuilder.AppendLine($"{comparerName}: Null");
                                        }
                                    }
                                }
                                else // If the values are not collections, simply log the properties and their values
                                {
                                    // Example: DisplayName "A" on the source and "B" on the
                                    // comparer, with labels MGL and Staging, gives: DisplayName:
                                    // MGL = "A", Staging = "B".
                                    stringBuilder.AppendLine($"{sourceProp.Name}: {sourceName} = \"{sourceValue}\", {comparerName} = \"{comparerValue}\"");
                                }
                            }
                        }
                    }
                }
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Shows the login dialog when forced or when the user name or password is empty. It
        /// returns false only when that dialog is closed without OK.
        /// </summary>
        private bool GetUserNameAndPassword(bool forceChangePassword)
        {
            var hasLoginInfo = true;
            if (forceChangePassword || string.IsNullOrEmpty(this.userName) || string.IsNullOrEmpty(this.password?.Password))
            {
                this.dialogService.ShowDialog(
                    "EgidLoginDialog",
                    new DialogParameters(),
                    dr =>
                    {
                        if (dr.Result == ButtonResult.OK)
                        {
                            // On OK, the login string and the PasswordBox control are kept as
                            // given, even if blank.
                            this.userName = dr.Parameters.GetValue<string>("login");
                            this.password = dr.Parameters.GetValue<PasswordBox>("password");
                        }
                        else
                        {
                            this.userName = null;
                            this.password = null;

                            // hasLoginInfo is read after ShowDialog returns, so it reflects this
                            // branch only if the callback has run by then.
                            hasLoginInfo = false;
                        }
                    });
            }

            // This check only warns: OK with a blank field still returns true, and the caller then
            // sends the blank value.
            if (string.IsNullOrEmpty(this.userName) || string.IsNullOrEmpty(this.password?.Password))
            {
                this.StatusMessageEvent.Publish("Username and password not provided for querying the EGID");
            }

            return hasLoginInfo;
        }

        /// <summary>
        /// ObservesProperty re-runs a command's can-execute whenever the named property raises its
        /// change notification.
        /// </summary>
        private void InitializeCommands()
        {
            this.CommandRefreshData = new DelegateCommand(
                this.RefreshData,
                () => this.IsWorking == false)
                .ObservesProperty(() => this.IsWorking);

            // The staging and production file loads are gated only on a client being present, not
            // on IsWorking.
            CommandLoadStageMasterGameList = new DelegateCommand<string>(
                LoadStageMasterGameListFromGzFile,
                p => this.GameManagerClient != null)
                .ObservesProperty(() => this.GameManagerClient);

            CommandLoadProdMasterGameList = new DelegateCommand<string>(
                LoadProdMasterGameListFromGzFile,
                p => this.GameManagerClient != null)
                .ObservesProperty(() => this.GameManagerClient);

            this.CommandChangePassword = new DelegateCommand(
                this.ChangePassword,
                () => this.IsWorking == false)
                .ObservesProperty(() => this.IsWorking);

            // Requires a non-empty master list, because the refresh after the download builds the
            // MGL lookup from it.
            this.CommandDownloadAllMglGameInfoSets = new DelegateCommand(
                    this.DownloadAllMglGameInfoSets,
                    () => this.GameManagerClient != null && IsWorking == false && SharedResources.MasterGameList?.Any() == true)
                    .ObservesProperty(() => this.GameManagerClient)
                    .ObservesProperty(() => IsWorking)
                    .ObservesProperty(()=>this.SharedResources.MasterGameList);



            SelectItemsCommand = new DelegateCommand<object>(SelectItems, o => !IsWorking)
                .ObservesProperty(() => IsWorking);

            UnselectItemsCommand = new DelegateCommand<object>(UnselectItems, o => !IsWorking)
                .ObservesProperty(() => IsWorking);

            // The lists are observed as properties, so removing items from them triggers no
            // re-check. The IsWorking change at the end of an upload run is what re-checks Any().
            this.CommandUpdateSelectedGameInfos = new DelegateCommand(
                    this.UpdateSelectedGameInfos,
                    () => this.GameManagerClient != null && this.StagingDifferentThanMgl != null && this.StagingDifferentThanMgl.Any() && IsWorking == false)
                    .ObservesProperty(() => this.GameManagerClient)
                    .ObservesProperty(() => this.StagingDifferentThanMgl)
                    .ObservesProperty(() => IsWorking);

            this.CommandPushStagingToProduction = new DelegateCommand(
                        this.PushStagingToProduction,
                        () => this.GameManagerClient != null && this.StagingDifferentThanProduction != null && this.StagingDifferentThanProduction.Any() && IsWorking == false)
                        .ObservesProperty(() => this.GameManagerClient)
                        .ObservesProperty(() => this.StagingDifferentThanProduction)
                        .ObservesProperty(() => IsWorking);

            // Enabled only while working and until a cancel is requested. The running operation's
            // finally block clears the request, ready for the next run.
            this.CommandCancelOperation = new DelegateCommand(
                () => { this.RequestCancelOperation = true; },
                () => this.IsWorking == true && !this.RequestCancelOperation)
                .ObservesProperty(() => IsWorking)
                .ObservesProperty(() => RequestCancelOperation);
        }

        /// <summary>
        /// Pushes the selected staging-against-production entries by EntryGUID in rounds of
        /// BatchSize, logging each result as it completes.
        /// </summary>
        private async void PushStagingToProduction()
        {

            this.IsWorking = true;
            this.RequestCancelOperation = false;
            //Create list of guids to update
            var gamesToPush = new List<GameSignature>();

            try
            {
                // ToList takes a snapshot, so the loop can remove items from the collection it
                // reads. Items leave the list before credentials are checked, so after a cancelled
                // login they stay off it until a refresh rebuilds it.
                foreach (var game in this.StagingDifferentThanProduction.Where(g => g.Selected).ToList())
                {
                    gamesToPush.Add(game.Data);

                    //Remove game from the list, ignore adding to mgl since this only gets exported to prod 
                    this.StagingDifferentThanProduction.Remove(game);

                    // Logs the game's display name and EntryGUID for clean up purposes
                    this.StatusMessageEvent.Publish($"Updating \"{game.Data.DisplayName}\" - \"{game.Data.EntryGUID}\" with the following differences: \n");
                }

                if (GetUserNameAndPassword(false))
                {
                    // Slowly upload the data to the server
                    var offset = 0;
                    List<Task<PushToProductionUploadResult>> tasks = new List<Task<PushToProductionUploadResult>>();
                    do
                    {
                        // Keep the pipe full
                        for (var i = 0; i < BatchSize && (offset + i) < gamesToPush.Count; i++)
                        {
                            var index = i + offset;
                            if (!RequestCancelOperation)
                            {
                                //Push the data silently
                                var task = this.GameManagerClient.PushGameInfoToProductionAsync(
                                    this.userName,
                                    this.password?.Password,
                                    gamesToPush[index].EntryGUID);

                                tasks.Add(task);
                            }
                        }

                        // Dump off all finished uploads
                        while (tasks.Any())
                        {
                            // Results are logged in completion order, not list order. Result does
                            // not block on a finished task. If a push faulted, Result throws, the
                            // outer catch reports it, and the other tasks of that round are no
                            // longer awaited.
                            var finishedTask = await Task.WhenAny(tasks);
                            tasks.Remove(finishedTask);

                            var result = finishedTask.Result;

                            // Logs the status of each upload
                            this.StatusMessageEvent.Publish($"Update Game Info upload status \"{result.GameGuid}\": {result.Status}");
                        }

                        offset += BatchSize;
                    }
                    while (offset < gamesToPush.Count);
                }

            }

            catch (Exception ex)
            {
                this.StatusMessageEvent.Publish("Error updating Game Info: " + ex.Message);
            }
            finally
            {
                this.IsWorking = false;
                this.RequestCancelOperation = false;
            }

        }

        private void RefreshStageDataV2(Dictionary<Guid, GameSignature> dataSet)
        {
            // ToDictionary throws on a duplicate EntryGUID in the master list. The callers'
            // catch blocks then report the failure and skip the refresh.
            mglLookup = SharedResources.MasterGameList.ToDictionary(g => g.EntryGUID);

            // The lookup is set first because the difference lists, and the selection setters they
            // trigger, read it.
            RefreshStageDifferentThanMglV2(dataSet);
            RefreshStageDifferentThanProductionV2();
        }

        /// <summary>
        /// Production counterpart of RefreshStageDataV2. A duplicate EntryGUID or a missing master
        /// list throws from ToDictionary here too. The staging-against-production list is rebuilt
        /// as well, because the production side changed.
        /// </summary>
        private void RefreshProdDataV2(Dictionary<Guid, GameSignature> dataSet)
        {
            mglLookup = SharedResources.MasterGameList.ToDictionary(g => g.EntryGUID);

            RefreshProdDifferentThanMglV2(dataSet);
            RefreshStageDifferentThanProductionV2();
        }

        /// <summary>
        /// Lists each EntryGUID whose entry differs between dataSet and the MGL, or exists on only
        /// one side, sorted by DisplayName. It then selects the first entry so its differences are
        /// shown.
        /// </summary>
        private void RefreshStageDifferentThanMglV2(Dictionary<Guid, GameSignature> dataSet)
        {
            var stagingDifferentThanMgl = new ObservableCollection<SelectableData<GameSignature>>();

            IEnumerable<KeyValuePair<Guid, GameSignature>> diff = null;

            if (dataSet != null && mglLookup != null)
            {
                // Except compares whole key/value pairs, so a key present on both sides is listed
                // when the two GameSignature values are unequal. Unless GameSignature overrides
                // Equals, that means whenever they are different objects.
                diff = dataSet.Except(mglLookup);

                foreach (var diffData in mglLookup.Except(dataSet))
                {
                    // Appends an MGL-side pair only if its key is not listed yet, so a key whose
                    // values differ appears once, with the dataSet entry. Example: dataSet {A:a1,
                    // B:b1} and MGL {A:a2, C:c1} give a1, b1 and c1. diff stays a deferred query,
                    // so each Any here re-runs the Except and the appends made so far.
                    if (!diff.Any(g => g.Key.Equals(diffData.Key)))
                    {
                        diff = diff.Append(diffData);
                    }
                }

                foreach (KeyValuePair<Guid, GameSignature> keyValuePair in diff)
                {
                    stagingDifferentThanMgl.Add(new SelectableData<GameSignature>(keyValuePair.Value));

                }
            }

            this.StagingDifferentThanMgl = new ObservableCollection<SelectableData<GameSignature>>(stagingDifferentThanMgl.OrderBy(g => g.Data.DisplayName));
            // With an empty list, FirstOrDefault is null, and the setter leaves the previous
            // selection and difference text in place.
            this.StagingDifferentThanMglSelectedItem = this.StagingDifferentThanMgl?.FirstOrDefault();
        }

        /// <summary>
        /// Same comparison as the staging version, for the production set. It holds plain
        /// signatures instead of selectable wrappers; nothing in this class reads a selection flag
        /// from this list.
        /// </summary>
        private void RefreshProdDifferentThanMglV2(Dictionary<Guid, GameSignature> dataSet)
        {
            var productionDifferentThanMgl = new ObservableCollection<GameSignature>();

            IEnumerable<KeyValuePair<Guid, GameSignature>> diff = null;

            if (dataSet != null && mglLookup != null)
            {
                diff = dataSet.Except(mglLookup);

                foreach (var diffData in mglLookup.Except(dataSet))
                {
                    if (!diff.Any(g => g.Key.Equals(diffData.Key)))
                    {
                        diff = diff.Append(diffData);
                    }
                }

                foreach (KeyValuePair<Guid, GameSignature> keyValuePair in diff)
                {
                    productionDifferentThanMgl.Add(keyValuePair.Value);

                }
            }

            this.ProductionDifferentThanMgl = new ObservableCollection<GameSignature>(productionDifferentThanMgl.OrderBy(g => g.DisplayName));
            // Selecting the first entry runs ProductionDifferentThanMglSelectedItem's setter,
            // which fills the production and MGL difference text.
            this.ProductionDifferentThanMglSelectedItem = this.ProductionDifferentThanMgl?.FirstOrDefault();
        }

        /// <summary>
        /// With only one set loaded, every entry of that set is listed. With both, it makes the
        /// same two-way comparison as against the MGL, keeping the staging entry for a key whose
        /// values differ. Every caller runs this after one set has been made non-null, so the last
        /// branch always has both.
        /// </summary>
        private void RefreshStageDifferentThanProductionV2()
        {
            // Creates a mgl list of diff with production
            var stagingDifferentThanProduction = new ObservableCollection<SelectableData<GameSignature>>();

            // Production has content but staging has not
            if (stageMGLSet == null && prodMGLSet != null)
            {
                foreach (KeyValuePair<Guid, GameSignature> keyValuePair in prodMGLSet)
                {
                    stagingDifferentThanProduction.Add(new SelectableData<GameSignature>(keyValuePair.Value));
                }
            }
            else if (stageMGLSet != null && prodMGLSet == null)
            {

                foreach (KeyValuePair<Guid, GameSignature> keyValuePair in stageMGLSet)
                {
                    stagingDifferentThanProduction.Add(new SelectableData<GameSignature>(keyValuePair.Value));
                }
            }
            else
            {
                // Proceed with Queries since we have contents on both sides

                IEnumerable<KeyValuePair<Guid, GameSignature>> diff = stageMGLSet.Except(prodMGLSet);

                foreach (var diffData in prodMGLSet.Except(stageMGLSet))
                {
                    if (!diff.Any(g => g.Key.Equals(diffData.Key)))
                    {
                        diff = diff.Append(diffData);
                    }
                }

                foreach (KeyValuePair<Guid, GameSignature> keyValuePair in diff)
                {
                    stagingDifferentThanProduction.Add(new SelectableData<GameSignature>(keyValuePair.Value));
                }
            }

            this.StagingDifferentThanProduction =
                new ObservableCollection<SelectableData<GameSignature>>(stagingDifferentThanProduction.OrderBy(g => g.Data.DisplayName));
            // Unlike the MGL selections, an empty list sets this selection to null, since this
            // setter stores its value unconditionally.
            this.StagingDifferentThanProductionSelectedItem =
                this.StagingDifferentThanProduction?.FirstOrDefault();
        }

        /// <summary>
        /// Marks every item of the passed collection as selected; a null parameter does nothing.
        /// </summary>
        private async void SelectItems(object collection)
        {
            if (collection == null)
                return;

            DoSelectItems(collection, true);
        }

        /// <summary>
        /// Clears Selected on every item of the passed collection; a null parameter does nothing.
        /// </summary>
        private async void UnselectItems(object collection)
        {
            if (collection == null)
                return;

            DoSelectItems(collection, false);
        }

        /// <summary>
        /// Sends each selected staging entry whose EntryGUID is in the MGL as a game info update
        /// with the Production account type, in rounds of BatchSize.
        /// </summary>
        private async void UpdateSelectedGameInfos()
        {
            // Create run of update game info
            this.IsWorking = true;
            this.RequestCancelOperation = false;

            //Create list of guids to update
            var gamesToUpdate = new List<GameSignature>();

            try
            {
                // Selected entries with no MGL counterpart stay in the list, still selected, and
                // are not sent.
                foreach (var data in this.StagingDifferentThanMgl.Where(g => g.Selected).ToList())
                {
                    if (mglLookup.TryGetValue(data.Data.EntryGUID, out var mglData))
                    {
                        // Remove game from the list, add it to the MGL list
                        this.StagingDifferentThanMgl.Remove(data);
                        // The differences are computed and logged before
                        // CopyAllGameSignatureSettings runs, so the log shows the state before the
                        // copy.
                        var differences = GetDifferences(mglData, data.Data, "MGL", "Staging");
                        this.StatusMessageEvent.Publish(
                            $"Updating \"{mglData.DisplayName}\" - \"{mglData.EntryGUID}\" with the following differences: \n{differences}");

                        //Clone staging data into mgl data
                        data.Data.CopyAllGameSignatureSettings(mglData);
                        
                        //mgl data holds all the staging attributes
                        gamesToUpdate.Add(data.Data);
                    }
                }

                if (GetUserNameAndPassword(false))
                {
                    // Slowly upload the data to the server
                    var offset = 0;
                    var tasks = new List<Task<GameInfoUploadResult>>();

                    do
                    {
                        // Keep the pipe full
                        for (var i = 0; i < BatchSize && (offset + i) < gamesToUpdate.Count; i++)
                        {
                            var index = i + offset;
                            if (!RequestCancelOperation)
                            {
                                //Update game info
                                var task = this.GameManagerClient.UpdateGameInfoAsync(
                                    this.userName,
                                    this.password?.Password,
                                    gamesToUpdate[index].Clone<GameSignature>(),
                                    EgidAccountType.Production);

                                tasks.Add(task);
                            }
                        }

                        // The counters are declared inside the round, so each summary line covers
                        // only that round. Statuses other than Succeeded and Failed are counted in
                        // neither.
                        var succeedCount = 0;
                        var failedCount = 0;

                        // Dump off all finished uploads
                        while (tasks.Any())
                        {
                            var finishedTask = await Task.WhenAny(tasks);
                            tasks.Remove(finishedTask);

                            // A faulted update throws here; the catch reports it, and the rest of
                            // the round is not awaited.
                            var result = finishedTask.Result;

                            switch (result.Status)
                            {
                                case EgidUploadStatus.Succeeded:
                                    succeedCount++;
                                    break;
                                case EgidUploadStatus.Failed:
                                    failedCount++;
                                    break;
                            }

                            // Logs the status of each upload
                            this.StatusMessageEvent.Publish($"Update Game Info upload status \"{result.GameInfo.DisplayName}\" - \"{result.GameInfo.EntryGUID}\": {result.Status}");
                        }

                        this.StatusMessageEvent.Publish($"Update Game Info upload succeedCount: \"{succeedCount}\" -failedCount: \"{failedCount}\"");

                        offset += BatchSize;
                    }
                    while (offset < gamesToUpdate.Count);
                }
            }

            catch (Exception ex)
            {
                this.StatusMessageEvent.Publish("Error updating Game Info: " + ex.Message);
            }
            finally
            {
                this.IsWorking = false;
                this.RequestCancelOperation = false;
            }
        }

        /// <summary>
        /// The staging set is replaced with an empty dictionary before the file is read. A failed
        /// read therefore leaves it empty, not null, and later refreshes list every MGL entry as
        /// different.
        /// </summary>
        private async void LoadStageMasterGameListFromGzFile(string filePath)
        {
            try
            {
                this.StatusMessageEvent.Publish("Calling GetMasterGameList");
                stageMGLSet = new Dictionary<Guid, GameSignature>();
                var masterGameList = await this.GameManagerClient.GetMasterGameListFromGzFileAsync(filePath);

                if (masterGameList != null)
                {
                    foreach (var gamesignature in masterGameList.SignatureList)
                    {
                        // Add throws on a duplicate EntryGUID in the file. The catch reports it,
                        // the refresh is skipped, and the set keeps the entries added before the
                        // duplicate.
                        stageMGLSet.Add(gamesignature.EntryGUID, gamesignature);
                    }

                }
                else
                {
                    // A null result still refreshes, using the empty set.
                    this.StatusMessageEvent.Publish("GetMasterGameList returned null");
                }

                RefreshStageDataV2(stageMGLSet);

            }
            catch (Exception e)
            {
                this.StatusMessageEvent.Publish("Calling GetMasterGameList threw an exception: " + e.Message);
            }
        }
        /// <summary>
        /// Production counterpart with the same rules: the set is emptied first, a duplicate
        /// EntryGUID throws from Add and skips the refresh, and a null list refreshes with an empty
        /// set.
        /// </summary>
        private async void LoadProdMasterGameListFromGzFile(string filePath)
        {
            try
            {
                this.StatusMessageEvent.Publish("Calling GetMasterGameList");
                prodMGLSet = new Dictionary<Guid, GameSignature>();
                var masterGameList = await this.GameManagerClient.GetMasterGameListFromGzFileAsync(filePath);

                if (masterGameList != null)
                {
                    foreach (var gamesignature in masterGameList.SignatureList)
                    {
                        prodMGLSet.Add(gamesignature.EntryGUID, gamesignature);
                    }
                }
                else
                {
                    this.StatusMessageEvent.Publish("GetMasterGameList returned null");
                }

                RefreshProdDataV2(prodMGLSet);
            }
            catch (Exception e)
            {
                this.StatusMessageEvent.Publish("Calling GetMasterGameList threw an exception: " + e.Message);
            }
        }

        /// <summary>
        /// Recomputes the comparisons from the sets already loaded without reading the files again.
        /// A set that was never loaded is skipped. A failure, such as no master list or a
        /// duplicate EntryGUID in it, is reported as the load methods report it.
        /// </summary>
        private void RefreshData()
        {
            try
            {
                // Staging is refreshed first, and the production refresh then rebuilds the lookup
                // and the staging-against-production list again. If the staging refresh throws,
                // the production refresh does not run.
                if (stageMGLSet != null)
                {
                    //Refresh Staging related data
                    RefreshStageDataV2(stageMGLSet);
                }

                if (prodMGLSet != null)
                {
                    // Refresh production related data
                    RefreshProdDataV2(prodMGLSet);
                }
            }
            catch (Exception e)
            {
                this.StatusMessageEvent.Publish("Refreshing the data threw an exception: " + e.Message);
            }
        }



        #endregion Private Methods
    }
}
