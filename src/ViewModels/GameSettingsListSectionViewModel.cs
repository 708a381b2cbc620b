/*
 * Lets the user fetch or clear the game settings held by the game manager service, and shows the
 * fetched list sorted by display name with its first entry selected. Both commands call
 * GameManagerClient asynchronously and report progress, results and exceptions through
 * StatusMessageEvent instead of throwing. They are enabled only while GameManagerClient is set,
 * and their state is re-evaluated whenever that property changes.
 */
using GameManagerTestAppCore.Models;

using Prism.Commands;
using Prism.Events;

using Ixtelin.GameManagerClientLib;
using Ixtelin.GameScannerCommon.Common;

using System;
using System.Collections.ObjectModel;
using System.Linq;

using GameSettings = Ixtelin.GameScannerCommon.GameSettings;

namespace GameManagerTestAppCore.ViewModels;

public class GameSettingsListSectionViewModel : HubClientViewModelBase
{
    /// <summary>
    /// Replaced with a new sorted collection on each successful fetch rather than edited in place.
    /// </summary>
    private ObservableCollection<GameSettings> gameSettings;
    private GameSettings selectedSetting;

    public GameSettingsListSectionViewModel(ISharedResources sharedResources, IEventAggregator eventAggregator)
        : base(sharedResources, eventAggregator)
    {
        this.gameSettings = new ObservableCollection<GameSettings>();

        this.InitializeCommands();
    }

    public DelegateCommand CommandClearGameSettings
    {
        get; private set;
    }
    public DelegateCommand CommandGetGameSettings { get; private set; }
    public ObservableCollection<GameSettings> GameSettings
    {
        get => this.gameSettings;
        set
        {
            this.SetProperty(ref this.gameSettings, value);
        }
    }
    public GameSettings SelectedSetting
    {
        get => this.selectedSetting;
        set
        {
            this.SetProperty(ref this.selectedSetting, value);
        }
    }

    /// <summary>
    /// Being async void as a command handler, it catches every exception here and reports it as a
    /// status message. The shown list is not reloaded after clearing.
    /// </summary>
    private async void ClearGameSettings()
    {
        try
        {
            this.StatusMessageEvent.Publish("Calling ClearGameSettings");

            GameScannerErrorCode code = await this.GameManagerClient.ClearGameSettingsAsync();

            this.StatusMessageEvent.Publish($"ClearGameSettings returned: {code}");
        }
        catch (Exception ex)
        {
            this.StatusMessageEvent.Publish("Calling ClearGameSettings threw an exception: " + ex.Message);
        }
    }
    /// <summary>
    /// A null result or a failure clears the selection but leaves the previously fetched list on
    /// screen.
    /// </summary>
    private async void GetGameSettings()
    {
        try
        {
            this.StatusMessageEvent.Publish("Calling GetGameSettings");

            Ixtelin.GameScannerCommon.GameSettingsList settings = await this.GameManagerClient.GetGameSettingsListAsync();
            if (settings?.SettingsList != null)
            {
                this.StatusMessageEvent.Publish($"Number of games in LGL: {settings.SettingsList.Count}");
                this.StatusMessageEvent.Publish("UserId: " + settings.UserId);

                // A fresh collection is assigned so the bound list is replaced in one change
                // notification; an empty list leaves SelectedSetting null through FirstOrDefault.
                this.GameSettings = new ObservableCollection<GameSettings>(settings.SettingsList.OrderBy(g => g.INFO_DisplayName));

                this.SelectedSetting = this.GameSettings.FirstOrDefault();
            }
            else
            {
                this.StatusMessageEvent.Publish("GetGameSettings returned null");
                this.SelectedSetting = null;
            }
        }
        catch (Exception ex)
        {
            this.StatusMessageEvent.Publish("Calling GetGameSettings threw an exception: " + ex.Message);
            this.SelectedSetting = null;
        }
    }
    private void InitializeCommands()
    {
        // ObservesProperty re-evaluates CanExecute when GameManagerClient raises change
        // notification, so the commands become enabled once a client is set.
        this.CommandGetGameSettings = new DelegateCommand(this.GetGameSettings, () => this.GameManagerClient != null)
            .ObservesProperty(() => this.GameManagerClient);

        this.CommandClearGameSettings = new DelegateCommand(this.ClearGameSettings, () => this.GameManagerClient != null)
            .ObservesProperty(() => this.GameManagerClient);
    }
}
