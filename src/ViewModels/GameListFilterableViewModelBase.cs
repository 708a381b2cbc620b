/*
 * Filters a list of game signatures for display by graphics API, source, anti-cheat flag and
 * presence of a game GUID, and loads a colour for each game from the game settings list. Derived
 * view models pass their item collection to UpdateViewSource, which wraps it in a
 * CollectionViewSource whose Filter is GameSignatureSourceFilter. Each filter property setter and
 * each source checkbox change calls Refresh on that view, so the filter reruns against the current
 * flags. Before the first UpdateViewSource the view is null, and the refresh is skipped.
 * SelectedSourcesLookup mirrors the checked entries of SelectedSources, so the filter can test a
 * source with a set lookup.
 */
using GameManagerTestAppCore.Models;

using Prism.Commands;
using Prism.Events;

using Ixtelin.GameManagerClientLib;
using Ixtelin.GameScannerCommon;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;

namespace GameManagerTestAppCore.ViewModels;

public abstract class GameListFilterableViewModelBase : HubClientViewModelBase
{
    private bool antiCheatGamesOnly;
    private bool dx10Selected;
    private bool dx11Selected;
    private bool dx12Selected;
    private bool dx8Selected;
    private bool dx9Selected;
    private bool hasGameGuidOnly;
    private bool openglSelected;
    private GameSignature selectedSignature;
    private ObservableCollection<SelectableData<GameSignature.GameSourceEx>> selectedSources;
    private HashSet<GameSignature.GameSourceEx> selectedSourcesLookup;
    private bool unknownSelected;
    /// <summary>
    /// Replaced whole by UpdateViewSource; the filter flag setters refresh whichever instance it
    /// holds at the time.
    /// </summary>
    private CollectionViewSource viewSource;

    /// <summary>
    /// Keyed by the game's entry GUID, with the colour string from its settings as the value; it
    /// stays empty until GetGameColors completes.
    /// </summary>
    private Dictionary<Guid, string> gameColors = new();

    public GameListFilterableViewModelBase(ISharedResources sharedResources, IEventAggregator eventAggregator)
        : base(sharedResources, eventAggregator)
    {
        // Every render filter starts enabled, so the first filter pass hides nothing on render
        // grounds.
        this.dx8Selected = true;
        this.dx9Selected = true;
        this.dx10Selected = true;
        this.dx11Selected = true;
        this.dx12Selected = true;
        this.openglSelected = true;
        this.unknownSelected = true;

        this.selectedSourcesLookup = new HashSet<GameSignature.GameSourceEx>();

        this.selectedSources = new ObservableCollection<SelectableData<GameSignature.GameSourceEx>>();
        // One checkbox entry is made for each GameSourceEx value, all checked, and the lookup is
        // seeded to match, so every source passes at first.
        foreach (GameSignature.GameSourceEx value in Enum.GetValues(typeof(GameSignature.GameSourceEx)))
        {
            var data = new SelectableData<GameSignature.GameSourceEx>(value);
            data.Selected = true;

            this.selectedSources.Add(data);

            this.selectedSourcesLookup.Add(value);
            // Any property change on an entry rebuilds the whole lookup from the checked entries
            // rather than adding or removing one value, so the set keeps matching the checked
            // list; the view is then refreshed so the filter reruns.
            data.PropertyChanged += (sender, args) =>
            {
                this.selectedSourcesLookup.Clear();

                foreach (SelectableData<GameSignature.GameSourceEx> s in this.selectedSources.Where(s => s.Selected))
                {
                    this.selectedSourcesLookup.Add(s.Data);
                }

                this.ViewSource?.View?.Refresh();
            };
        }

        this.InitializeCommands();
    }

    public bool AntiCheatGamesOnly
    {
        get => this.antiCheatGamesOnly;
        set
        {
            this.SetProperty(ref this.antiCheatGamesOnly, value);

            this.ViewSource?.View?.Refresh();
        }
    }
    public DelegateCommand CommandSelectAllSources { get; private set; }
    public DelegateCommand CommandUnselectAllSources { get; private set; }
    public bool Dx10Selected
    {
        get => this.dx10Selected;
        set
        {
            this.SetProperty(ref this.dx10Selected, value);

            this.ViewSource?.View?.Refresh();
        }
    }
    public bool Dx11Selected
    {
        get => this.dx11Selected;
        set
        {
            this.SetProperty(ref this.dx11Selected, value);

            this.ViewSource?.View?.Refresh();
        }
    }
    public bool Dx12Selected
    {
        get => this.dx12Selected;
        set
        {
            this.SetProperty(ref this.dx12Selected, value);

            this.ViewSource?.View?.Refresh();
        }
    }
    public bool Dx8Selected
    {
        get => this.dx8Selected;
        set
        {
            this.SetProperty(ref this.dx8Selected, value);

            this.ViewSource?.View?.Refresh();
        }
    }
    public bool Dx9Selected
    {
        get => this.dx9Selected;
        set
        {
            this.SetProperty(ref this.dx9Selected, value);

            this.ViewSource?.View?.Refresh();
        }
    }
    public Dictionary<Guid, string> GameColors
    {
        get => this.gameColors;
        set
        {
            this.SetProperty(ref this.gameColors, value);
        }
    }
    public bool HasGameGuidOnly
    {
        get => this.hasGameGuidOnly;
        set
        {
            this.SetProperty(ref this.hasGameGuidOnly, value);

            this.ViewSource?.View?.Refresh();
        }
    }
    public bool OpenglSelected
    {
        get => this.openglSelected;
        set
        {
            this.SetProperty(ref this.openglSelected, value);

            this.ViewSource?.View?.Refresh();
        }
    }
    public GameSignature SelectedSignature
    {
        get => this.selectedSignature;
        set
        {
            this.SetProperty(ref this.selectedSignature, value);
        }
    }
    public ObservableCollection<SelectableData<GameSignature.GameSourceEx>> SelectedSources
    {
        get => this.selectedSources;
        set
        {
            this.SetProperty(ref this.selectedSources, value);
        }
    }
    /// <summary>
    /// Replacing the set refreshes the view; the constructor's handlers write to whichever set the
    /// field holds at the moment they run.
    /// </summary>
    public HashSet<GameSignature.GameSourceEx> SelectedSourcesLookup
    {
        get => this.selectedSourcesLookup;
        set
        {
            this.SetProperty(ref this.selectedSourcesLookup, value);

            this.ViewSource?.View?.Refresh();
        }
    }
    public bool UnknownSelected
    {
        get => this.unknownSelected;
        set
        {
            this.SetProperty(ref this.unknownSelected, value);

            this.ViewSource?.View?.Refresh();
        }
    }
    public CollectionViewSource ViewSource
    {
        get => this.viewSource;
        set
        {
            this.SetProperty(ref this.viewSource, value);
        }
    }

    /// <summary>
    /// Keeps the first colour seen for each entry GUID and ignores later settings with the same
    /// GUID. When the service returns null, the existing colours stay as they are.
    /// </summary>
    protected async Task GetGameColors()
    {
        GameSettingsList list = await this.GameManagerClient.GetGameSettingsListAsync();
        if (list != null)
        {
            // A new dictionary is filled, then assigned, so that change notification fires once it
            // holds the colours; adding to the old one would raise no event.
            var gameColors = new Dictionary<Guid, string>();
            foreach (GameSettings gs in list.SettingsList)
            {
                if (!gameColors.ContainsKey(gs.INFO_EntryGUID))
                {
                    gameColors.Add(gs.INFO_EntryGUID, gs.ATT_GameColor);
                }
            }

            this.GameColors = gameColors;
        }
    }
    /// <summary>
    /// Runs on the UI dispatcher because the CollectionViewSource is a WPF object tied to the UI
    /// thread, and the bound ViewSource changes there. Invoke blocks the caller until the swap is
    /// done.
    /// </summary>
    protected void UpdateViewSource(object source)
    {
        Application.Current.Dispatcher.Invoke(() =>
        {
            var cvs = new CollectionViewSource
            {
                Source = source
            };

            cvs.Filter += this.GameSignatureSourceFilter;

            if (this.ViewSource != null)
            {
                // The old source is unhooked from the filter so that it no longer calls into this
                // view model after being replaced.
                this.ViewSource.Filter -= this.GameSignatureSourceFilter;
            }

            this.ViewSource = cvs;
        });
    }

    /// <summary>
    /// Render flags combine with OR, and the other checks with AND. Example: GameRenders
    /// "DX11;OpenGL" becomes "dx11;opengl"; with Dx11Selected off but OpenglSelected on, the opengl
    /// check accepts it, and the source, anti-cheat and GUID checks may still reject it afterwards.
    /// </summary>
    private void GameSignatureSourceFilter(object sender, FilterEventArgs args)
    {
        // A null item is tolerated: its render is null, so it passes only with UnknownSelected,
        // and it skips the source and GUID checks.
        var gameSignature = (GameSignature)args.Item;

        // Lowercased so the substring tests below match whatever the case of the stored text.
        string gameRender = gameSignature?.GameRenders?.ToLower();
        string gameInfoRig = gameSignature?.GameInfoRIG;

        // Empty or missing render text counts as unknown.
        bool accepted = string.IsNullOrEmpty(gameRender) && this.UnknownSelected;

        // Render text that names none of the listed APIs, such as "vulkan", also counts as
        // unknown.
        if (!string.IsNullOrEmpty(gameRender) &&
            this.UnknownSelected &&
            !(gameRender.Contains("dx8") || gameRender.Contains("dx9") || gameRender.Contains("dx10") || gameRender.Contains("dx11") || gameRender.Contains("dx12") || gameRender.Contains("opengl")))
        {
            accepted = true;
        }

        // Each API check runs only while nothing has accepted the item yet, so the first match
        // decides and the later substring tests are skipped.
        if (!accepted &&
            !string.IsNullOrEmpty(gameRender) &&
            this.Dx8Selected)
        {
            accepted |= gameRender.Contains("dx8");
        }

        if (!accepted &&
            !string.IsNullOrEmpty(gameRender) &&
            this.Dx9Selected)
        {
            accepted |= gameRender.Contains("dx9");
        }

        if (!accepted &&
            !string.IsNullOrEmpty(gameRender) &&
            this.Dx10Selected)
        {
            accepted |= gameRender.Contains("dx10");
        }

        if (!accepted &&
            !string.IsNullOrEmpty(gameRender) &&
            this.Dx11Selected)
        {
            accepted |= gameRender.Contains("dx11");
        }

        if (!accepted &&
            !string.IsNullOrEmpty(gameRender) &&
            this.Dx12Selected)
        {
            accepted |= gameRender.Contains("dx12");
        }

        if (!accepted &&
            !string.IsNullOrEmpty(gameRender) &&
            this.OpenglSelected)
        {
            accepted |= gameRender.Contains("opengl");
        }

        // When this is enabled, only items whose GameInfoRIG is exactly the string "65536"
        // survive, which can reject items the render checks accepted.
        if (this.AntiCheatGamesOnly)
        {
            if (string.IsNullOrEmpty(gameInfoRig) || !gameInfoRig.Equals("65536"))
            {
                accepted = false;
            }
        }

        // The source and GUID filters can only narrow the result, never widen it.
        if (gameSignature != null)
        {
            accepted &= this.SelectedSourcesLookup.Contains(gameSignature.SourceEx);
        }

        if (gameSignature != null &&
            this.HasGameGuidOnly)
        {
            accepted &= gameSignature.GameGUID != Guid.Empty;
        }

        args.Accepted = accepted;
    }
    private void InitializeCommands()
    {
        this.CommandSelectAllSources = new DelegateCommand(this.SelectAllSources);
        this.CommandUnselectAllSources = new DelegateCommand(this.UnselectAllSources);
    }
    /// <summary>
    /// Relies on each entry raising PropertyChanged, so that the constructor's handlers rebuild the
    /// lookup and refresh the view.
    /// </summary>
    private void SelectAllSources()
    {
        foreach (SelectableData<GameSignature.GameSourceEx> ss in this.SelectedSources)
        {
            ss.Selected = true;
        }
    }
    private void UnselectAllSources()
    {
        foreach (SelectableData<GameSignature.GameSourceEx> ss in this.SelectedSources)
        {
            ss.Selected = false;
        }
    }
}
