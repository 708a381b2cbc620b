// Stand-in for the maker's Ixtelin.GameManagerClientLib library, which can't be had: the client of
// the game manager service (GMS), with the events and calls the program uses.
namespace Ixtelin.GameManagerClientLib
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Ixtelin.GameScannerCommon;
    using Ixtelin.GameScannerCommon.Common;

    /// <summary>
    /// A connection to the game manager service for one app name and user id.
    /// </summary>
    public interface IGameManagerClient
    {
        event EventHandler<ChildStartedEventArgs> ChildStartedEvent;

        event EventHandler<GameSignatureEventArgs> GameFoundEvent;

        event EventHandler GameManagerServiceStartedEvent;

        event EventHandler GameManagerServiceStoppedEvent;

        event EventHandler<ScannedGameSignatureListEventArgs> GameScanFinishedEvent;

        event EventHandler<GameSettingsListWithUserIdEventArgs> GameSettingsListUpdatedEvent;

        event EventHandler<GameSignatureEventArgs> GameStartedEvent;

        event EventHandler<GameSignatureWithPidEventArgs> GameStartedWithPidEvent;

        event EventHandler<GameSignatureEventArgs> GameStoppedEvent;

        event EventHandler<GameSignatureWithDurationEventArgs> GameStoppedWithDurationEvent;

        event EventHandler<GameSignatureWithPidEventArgs> GameStoppedWithPidEvent;

        event EventHandler<GameSignatureWithPathEventArgs> LeagueOfLegendsLauncherStartedEvent;

        event EventHandler<GameSignatureWithPathEventArgs> LeagueOfLegendsLauncherStoppedEvent;

        event EventHandler<GameSignatureWithPidEventArgs> LeagueOfLegendsStartedEvent;

        event EventHandler<GameSignatureWithPidEventArgs> LeagueOfLegendsStoppedEvent;

        event EventHandler<GameSignatureListEventArgs> LocalGameListXmlUpdatedEvent;

        event EventHandler<GameSignatureUpdatedEventArgs> LocalGameSignatureUpdatedEvent;

        event EventHandler<GameListPathEventArgs> MasterGameListXmlUpdateEvent;

        event EventHandler<MessageEventArgs> MessageEvent;

        event EventHandler<EgidDownloadNotifyStatusEventArgs> NotifyMglDownloadStatusEvent;

        event EventHandler<ProcessInfoEventArgs> ProcessStartedEvent;

        event EventHandler<ProcessInfoEventArgs> ProcessStoppedEvent;

        event EventHandler<GameScanningEventArgs> ScanningFinishedEvent;

        event EventHandler<GameScanningEventArgs> ScanningStartedEvent;

        event EventHandler ServiceConnectedEvent;

        /// <summary>Carries the exception that broke the connection, null for a plain disconnect.</summary>
        event EventHandler<Exception> ServiceDisconnectedEvent;

        event EventHandler<string> ServiceReconnectedEvent;

        event EventHandler<ServiceSettingsUpdatedEventArgs> ServiceSettingsUpdatedEvent;

        event EventHandler<GameSignatureListWithUserIdEventArgs> UserGameListXmlUpdatedEvent;

        event EventHandler<GameSignatureUpdatedEventArgs> UserGameSignatureUpdatedEvent;

        Task<GameScannerErrorCode> AddGameToUserGameListAsync(GameSignature gameSignature);

        Task<GameScannerErrorCode> AddUwpAppAsync(UwpAppInfo app);

        Task<GameScannerErrorCode> ClearGameSettingsAsync();

        Task<GameScannerErrorCode> ClearLocalGameListAsync();

        Task<GameScannerErrorCode> ClearUserGameListAsync();

        Task DisconnectFromServiceAsync();

        Task<GameScannerErrorCode> DownloadLatestMglAsync();

        Task<string> GetAliasAsync(GameInfo gameInfo);

        Task<List<GameSignatureWithPid>> GetCurrentRunningGamesListAsync();

        Task<string> GetDefaultColorFromExeAsync(string path);

        Task<string> GetDefaultColorFromGameSignatureAsync(GameSignature gameSignature);

        Task<string> GetDefaultColorFromImageAsync(string path);

        Task<string> GetDefaultColorFromSteamUrlAsync(string path);

        Task<GameAttributeState> GetFavoriteStateAsync(GameInfo gameInfo);

        Task<string> GetGameColorAsync(GameInfo gameInfo);

        Task<GameSettingsList> GetGameSettingsListAsync();

        /// <summary>
        /// One page of the staging store's game infos that match a filter such as
        /// "include_in_mgl=1": at most <paramref name="limit"/> from <paramref name="offset"/> on.
        /// </summary>
        Task<List<GameSignature>> GetGameInfosAsync(string userName, string password, string filter, int offset, int limit);

        Task<GameAttributeState> GetHiddenStateAsync(GameInfo gameInfo);

        Task<GameAttributeState> GetHwBoostStateAsync(GameInfo gameInfo);

        /// <summary>The last time any user started or stopped the game.</summary>
        Task<DateTime> GetInteractTimeAsync(GameInfo gameInfo);

        Task<GameLastPlayedInfo> GetLastPlayedGameAsync();

        Task<List<GameSignature>> GetLocalGameListAsync();

        Task<GameSignatureList> GetMasterGameListAsync();

        Task<GameSignatureList> GetMasterGameListFromGzFileAsync(string path);

        Task<GameSignatureList> GetMasterGameListFromXmlFileAsync(string path);

        Task<GameAttributeState> GetOverlayStateAsync(GameInfo gameInfo);

        Task<List<GameLastPlayedInfo>> GetRecentPlayedGamesAsync(int numEntries);

        Task<string> GetServiceVersionAsync();

        /// <summary>The seconds this user has played the game.</summary>
        Task<int> GetTotalPlayedTimeAsync(GameInfo gameInfo);

        Task<List<GameSignature>> GetUserGameListAsync();

        Task<DateTime> GetUserLastInteractTimeAsync(GameInfo gameInfo);

        Task<string> GetUserLaunchParametersAsync(GameInfo gameInfo);

        Task<int> GetUserTotalGameplayCountAsync(GameInfo gameInfo);

        Task<List<UwpAppInfo>> GetUwpAppsAsync();

        Task<string> GetWorkingDirectoryAsync(GameInfo gameInfo);

        bool IsConnected();

        Task<bool> IsScanning();

        Task<bool> LaunchGameAsync(GameSignature gameSignature);

        /// <summary>Copies a staging game info to production.</summary>
        Task<PushToProductionUploadResult> PushGameInfoToProductionAsync(string userName, string password, Guid entryGuid);

        Task<GameScannerErrorCode> RemoveGameInLocalGameListAsync(GameSignature gameSignature);

        Task<GameScannerErrorCode> RemoveGameInUserGameListAsync(GameSignature gameSignature);

        Task<GameScannerErrorCode> SetAliasAsync(GameInfo gameInfo, string alias);

        Task<GameScannerErrorCode> SetFavoriteStateAsync(GameInfo gameInfo, bool state);

        Task<GameScannerErrorCode> SetGameColorAsync(GameInfo gameInfo, string color);

        Task<GameScannerErrorCode> SetHiddenStateAsync(GameInfo gameInfo, bool state);

        Task<GameScannerErrorCode> SetHwBoostStateAsync(GameInfo gameInfo, bool state);

        Task<GameScannerErrorCode> SetOverlayStateAsync(GameInfo gameInfo, bool state);

        Task<GameScannerErrorCode> SetUserLaunchParametersAsync(GameInfo gameInfo, string launchParameters);

        Task<GameScannerErrorCode> SetWorkingDirectoryAsync(GameInfo gameInfo, string workingDirectory);

        Task<GameScannerErrorCode> StartScanAsync();

        Task<GameScannerErrorCode> StopScanAsync();

        Task<GameScannerErrorCode> UpdateDisplayIconAsync(GameInfo gameInfo, string imagePath);

        /// <summary>Uploads a game info to the staging store.</summary>
        Task<GameInfoUploadResult> UpdateGameInfoAsync(string userName, string password, GameSignature gameInfo, EgidAccountType accountType);
    }

    /// <summary>
    /// Connects clients to the game manager service.
    /// </summary>
    public interface IGameManagerClientFactory
    {
        Task<IGameManagerClient> CreateGameManagerClientAsync(string appName, string userId);
    }
}
