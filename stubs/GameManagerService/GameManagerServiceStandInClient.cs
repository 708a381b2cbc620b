// Plain in-process stand-in for the game manager service's client: every call is answered from the
// stand-in service's state and folder, and every change of state raises the client event that a
// real service would send. What a call returns or an event carries is a copy of the service's
// state, which changes only through its calls.
namespace GameManagerService
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;
    using Ixtelin.GameManagerClientLib;
    using Ixtelin.GameScannerCommon;
    using Ixtelin.GameScannerCommon.Common;

    /// <summary>
    /// A client of the stand-in service for one user. Events are raised on the context the client
    /// was made on (the UI thread in the program), or directly where there is none.
    /// </summary>
    public class GameManagerServiceStandInClient : IGameManagerClient
    {
        private const string Alias = "Alias";
        private const string DisplayIcon = "DisplayIcon";
        private const string Favorite = "Favorite";
        private const string GameColor = "GameColor";
        private const string Hidden = "Hidden";
        private const string HwBoost = "HwBoost";
        private const string LaunchParameters = "LaunchParameters";
        private const string Overlay = "Overlay";
        private const string WorkingDirectory = "WorkingDirectory";

        private readonly GameManagerServiceStandIn service;
        private readonly SynchronizationContext synchronizationContext = SynchronizationContext.Current;
        private readonly string userId;
        private bool connected;

        internal GameManagerServiceStandInClient(GameManagerServiceStandIn service, string userId)
        {
            this.service = service;
            this.userId = userId;
            this.connected = true;
            this.Post(() => this.ServiceConnectedEvent?.Invoke(this, EventArgs.Empty));
        }

        public event EventHandler<GameSignatureEventArgs> GameFoundEvent;

        public event EventHandler<ScannedGameSignatureListEventArgs> GameScanFinishedEvent;

        public event EventHandler<GameSettingsListWithUserIdEventArgs> GameSettingsListUpdatedEvent;

        public event EventHandler<GameSignatureEventArgs> GameStartedEvent;

        public event EventHandler<GameSignatureWithPidEventArgs> GameStartedWithPidEvent;

        public event EventHandler<GameSignatureEventArgs> GameStoppedEvent;

        public event EventHandler<GameSignatureWithDurationEventArgs> GameStoppedWithDurationEvent;

        public event EventHandler<GameSignatureWithPidEventArgs> GameStoppedWithPidEvent;

        public event EventHandler<GameSignatureListEventArgs> LocalGameListXmlUpdatedEvent;

        public event EventHandler<GameSignatureUpdatedEventArgs> LocalGameSignatureUpdatedEvent;

        public event EventHandler<GameListPathEventArgs> MasterGameListXmlUpdateEvent;

        public event EventHandler<EgidDownloadNotifyStatusEventArgs> NotifyMglDownloadStatusEvent;

        public event EventHandler<ProcessInfoEventArgs> ProcessStartedEvent;

        public event EventHandler<ProcessInfoEventArgs> ProcessStoppedEvent;

        public event EventHandler<GameScanningEventArgs> ScanningFinishedEvent;

        public event EventHandler<GameScanningEventArgs> ScanningStartedEvent;

        public event EventHandler ServiceConnectedEvent;

        public event EventHandler<Exception> ServiceDisconnectedEvent;

        public event EventHandler<GameSignatureListWithUserIdEventArgs> UserGameListXmlUpdatedEvent;

        public event EventHandler<GameSignatureUpdatedEventArgs> UserGameSignatureUpdatedEvent;

#pragma warning disable CS0067 // The host sends these for what the stand-in does not model: child processes, League of Legends, service restarts and its own settings.
        public event EventHandler<ChildStartedEventArgs> ChildStartedEvent;

        public event EventHandler GameManagerServiceStartedEvent;

        public event EventHandler GameManagerServiceStoppedEvent;

        public event EventHandler<GameSignatureWithPathEventArgs> LeagueOfLegendsLauncherStartedEvent;

        public event EventHandler<GameSignatureWithPathEventArgs> LeagueOfLegendsLauncherStoppedEvent;

        public event EventHandler<GameSignatureWithPidEventArgs> LeagueOfLegendsStartedEvent;

        public event EventHandler<GameSignatureWithPidEventArgs> LeagueOfLegendsStoppedEvent;

        public event EventHandler<MessageEventArgs> MessageEvent;

        public event EventHandler<string> ServiceReconnectedEvent;

        public event EventHandler<ServiceSettingsUpdatedEventArgs> ServiceSettingsUpdatedEvent;
#pragma warning restore CS0067

        private List<GameSignature> UserGameList
        {
            get
            {
                if (!this.service.UserGameLists.TryGetValue(this.userId, out var list))
                {
                    list = new List<GameSignature>();
                    this.service.UserGameLists.Add(this.userId, list);
                }

                return list;
            }
        }

        /// <summary>
        /// Adds a game by its executable, which must exist, named after the file unless it has a
        /// name.
        /// </summary>
        public Task<GameScannerErrorCode> AddGameToUserGameListAsync(GameSignature gameSignature) => this.Call(() =>
        {
            if (!File.Exists(gameSignature.LaunchExe))
            {
                return GameScannerErrorCode.E_FILE_NOT_FOUND;
            }

            if (this.UserGameList.Any(g => string.Equals(g.LaunchExe, gameSignature.LaunchExe, StringComparison.OrdinalIgnoreCase)))
            {
                return GameScannerErrorCode.E_ALREADY_EXISTS;
            }

            var game = gameSignature.Clone<GameSignature>();
            game.EntryGUID = game.EntryGUID == Guid.Empty ? Guid.NewGuid() : game.EntryGUID;
            game.DisplayName ??= Path.GetFileNameWithoutExtension(game.LaunchExe);
            return this.AddToUserGameList(game);
        });

        public Task<GameScannerErrorCode> AddUwpAppAsync(UwpAppInfo app) => this.Call(() =>
        {
            if (this.UserGameList.Any(g => g.DisplayName == app.DisplayName))
            {
                return GameScannerErrorCode.E_ALREADY_EXISTS;
            }

            return this.AddToUserGameList(new GameSignature { EntryGUID = Guid.NewGuid(), DisplayName = app.DisplayName });
        });

        /// <summary>
        /// Clears every setting of this user's games; each game that had any is reported with its
        /// now empty settings.
        /// </summary>
        public Task<GameScannerErrorCode> ClearGameSettingsAsync() => this.Call(() =>
        {
            foreach (var entry in this.UserRecords().Where(r => r.Value.Settings.Count > 0).ToList())
            {
                entry.Value.Settings.Clear();
                this.RaiseSettingsUpdated(entry.Key, entry.Value);
            }

            return GameScannerErrorCode.E_SUCCESS;
        });

        public Task<GameScannerErrorCode> ClearLocalGameListAsync() => this.Call(() =>
        {
            this.service.LocalGameList.Clear();
            this.RaiseLocalGameListUpdated();
            return GameScannerErrorCode.E_SUCCESS;
        });

        public Task<GameScannerErrorCode> ClearUserGameListAsync() => this.Call(() =>
        {
            this.UserGameList.Clear();
            this.RaiseUserGameListUpdated();
            return GameScannerErrorCode.E_SUCCESS;
        });

        /// <summary>
        /// Raises the disconnected event at once, on the caller's thread: the program drops its
        /// handlers as soon as the client is replaced.
        /// </summary>
        public Task DisconnectFromServiceAsync()
        {
            this.connected = false;
            this.ServiceDisconnectedEvent?.Invoke(this, null);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Makes the folder's LatestMasterGameList.gz the service's master game list.
        /// </summary>
        public Task<GameScannerErrorCode> DownloadLatestMglAsync() => this.Call(() =>
        {
            var path = Path.Combine(this.service.Folder, "LatestMasterGameList.gz");
            this.RaiseDownloadStatus(EgidDownloadStatus.Started, null);
            if (!File.Exists(path))
            {
                this.RaiseDownloadStatus(EgidDownloadStatus.Failed, "No master game list at " + path);
                return GameScannerErrorCode.E_FILE_NOT_FOUND;
            }

            this.service.MasterGameList = ReadGzList(path);
            this.RaiseDownloadStatus(EgidDownloadStatus.Succeeded, null);
            this.Post(() => this.MasterGameListXmlUpdateEvent?.Invoke(this, new GameListPathEventArgs { GameListPath = path }));
            return GameScannerErrorCode.E_SUCCESS;
        });

        public Task<string> GetAliasAsync(GameInfo gameInfo) => this.GetSetting<string>(gameInfo, Alias);

        public Task<List<GameSignatureWithPid>> GetCurrentRunningGamesListAsync() => this.Call(() => GameManagerServiceStandIn.Copy(this.service.RunningGames));

        public Task<string> GetDefaultColorFromExeAsync(string path) => this.Call(() => DefaultColor(path));

        public Task<string> GetDefaultColorFromGameSignatureAsync(GameSignature gameSignature) => this.Call(() => DefaultColor(gameSignature.LaunchExe));

        public Task<string> GetDefaultColorFromImageAsync(string path) => this.Call(() => DefaultColor(path));

        public Task<string> GetDefaultColorFromSteamUrlAsync(string path) => this.Call(() => DefaultColor(path));

        public Task<GameAttributeState> GetFavoriteStateAsync(GameInfo gameInfo) => this.GetState(gameInfo, Favorite);

        public Task<string> GetGameColorAsync(GameInfo gameInfo) => this.GetSetting<string>(gameInfo, GameColor);

        /// <summary>
        /// Pages through the staging store in display name order; refused without credentials.
        /// The filter's field is the store's include_in_mgl, the signature's IncludeInMgl.
        /// </summary>
        public Task<List<GameSignature>> GetGameInfosAsync(string userName, string password, string filter, int offset, int limit) => this.Call(() =>
        {
            if (!HasCredentials(userName, password))
            {
                throw new UnauthorizedAccessException("The EGID needs a user name and password.");
            }

            var condition = filter.Split('=', 2);
            if (condition[0] != "include_in_mgl")
            {
                throw new ArgumentException("Unknown game info field: " + condition[0]);
            }

            return this.service.Staging.Values.Where(g => g.IncludeInMgl == condition[1])
                       .OrderBy(g => g.DisplayName).ThenBy(g => g.EntryGUID)
                       .Skip(offset).Take(limit)
                       .Select(g => g.Clone<GameSignature>()).ToList();
        });

        public Task<GameSettingsList> GetGameSettingsListAsync() => this.Call(() => new GameSettingsList
        {
            UserId = this.userId,
            SettingsList = this.UserRecords().Where(r => r.Value.Settings.Count > 0).Select(r => ToGameSettings(r.Key, r.Value)).ToList(),
        });

        public Task<GameAttributeState> GetHiddenStateAsync(GameInfo gameInfo) => this.GetState(gameInfo, Hidden);

        public Task<GameAttributeState> GetHwBoostStateAsync(GameInfo gameInfo) => this.GetState(gameInfo, HwBoost);

        public Task<DateTime> GetInteractTimeAsync(GameInfo gameInfo) => this.Call(() => this.service.InteractTimes.GetValueOrDefault(gameInfo.EntryGUID));

        public Task<GameLastPlayedInfo> GetLastPlayedGameAsync() => this.Call(() => this.RecentPlayedGames().FirstOrDefault());

        public Task<List<GameSignature>> GetLocalGameListAsync() => this.Call(() => GameManagerServiceStandIn.Copy(this.service.LocalGameList));

        public Task<GameSignatureList> GetMasterGameListAsync() => this.Call(() => GameManagerServiceStandIn.Copy(this.service.MasterGameList));

        public Task<GameSignatureList> GetMasterGameListFromGzFileAsync(string path) => this.Call(() => ReadGzList(path));

        public Task<GameSignatureList> GetMasterGameListFromXmlFileAsync(string path) => this.Call(() =>
        {
            using (var stream = File.OpenRead(path))
            {
                return GameManagerServiceStandIn.ReadXml<GameSignatureList>(stream);
            }
        });

        public Task<GameAttributeState> GetOverlayStateAsync(GameInfo gameInfo) => this.GetState(gameInfo, Overlay);

        /// <summary>
        /// This user's games by the time they were last started, newest first; 0 or less gives all.
        /// </summary>
        public Task<List<GameLastPlayedInfo>> GetRecentPlayedGamesAsync(int numEntries) => this.Call(() =>
        {
            var games = this.RecentPlayedGames();
            return (numEntries > 0 ? games.Take(numEntries) : games).ToList();
        });

        public Task<string> GetServiceVersionAsync() => this.Call(() => typeof(GameManagerServiceStandIn).Assembly.GetName().Version.ToString());

        public Task<int> GetTotalPlayedTimeAsync(GameInfo gameInfo) => this.Call(() => this.Record(gameInfo).PlayedSeconds);

        public Task<List<GameSignature>> GetUserGameListAsync() => this.Call(() => GameManagerServiceStandIn.Copy(this.UserGameList));

        public Task<DateTime> GetUserLastInteractTimeAsync(GameInfo gameInfo) => this.Call(() => this.Record(gameInfo).LastInteract);

        public Task<string> GetUserLaunchParametersAsync(GameInfo gameInfo) => this.GetSetting<string>(gameInfo, LaunchParameters);

        public Task<int> GetUserTotalGameplayCountAsync(GameInfo gameInfo) => this.Call(() => this.Record(gameInfo).PlayCount);

        /// <summary>
        /// The apps listed in the folder's UwpApps.xml; none when there is no such file.
        /// </summary>
        public Task<List<UwpAppInfo>> GetUwpAppsAsync() => this.Call(() =>
        {
            var path = Path.Combine(this.service.Folder, "UwpApps.xml");
            if (!File.Exists(path))
            {
                return new List<UwpAppInfo>();
            }

            using (var stream = File.OpenRead(path))
            {
                return GameManagerServiceStandIn.ReadXml<List<UwpAppInfo>>(stream);
            }
        });

        public Task<string> GetWorkingDirectoryAsync(GameInfo gameInfo) => this.GetSetting<string>(gameInfo, WorkingDirectory);

        public bool IsConnected() => this.connected;

        public Task<bool> IsScanning() => this.Call(() => this.service.ScanCancellation != null);

        /// <summary>
        /// Starts the game's LaunchExe with this user's launch parameters and working directory;
        /// false when the file is missing.
        /// </summary>
        public Task<bool> LaunchGameAsync(GameSignature gameSignature) => this.Call(() =>
        {
            if (!File.Exists(gameSignature.LaunchExe))
            {
                return false;
            }

            var record = this.Record(gameSignature.EntryGUID, gameSignature.DisplayName);
            var startInfo = new ProcessStartInfo(gameSignature.LaunchExe, record.Settings.GetValueOrDefault(LaunchParameters) as string ?? string.Empty)
            {
                WorkingDirectory = record.Settings.GetValueOrDefault(WorkingDirectory) as string ?? Path.GetDirectoryName(gameSignature.LaunchExe),
            };
            var process = new Process { StartInfo = startInfo, EnableRaisingEvents = true };
            var started = DateTime.Now;
            var running = new GameSignatureWithPid { Signature = gameSignature.Clone<GameSignature>() };

            // The exit handler reads the running entry under the service's lock, so it waits until
            // the game is listed with its pid.
            process.Exited += (sender, e) => this.OnGameExited(running, started);
            process.Start();
            running.Pid = process.Id;
            this.service.RunningGames.Add(running);
            var startedGame = GameManagerServiceStandIn.Copy(running);
            record.PlayCount++;
            record.LastPlayed = record.LastInteract = this.service.InteractTimes[gameSignature.EntryGUID] = started;
            this.Post(() =>
            {
                this.GameStartedEvent?.Invoke(this, new GameSignatureEventArgs { GameSignature = gameSignature });
                this.GameStartedWithPidEvent?.Invoke(this, new GameSignatureWithPidEventArgs { GameSignatureWithPid = startedGame });
                this.ProcessStartedEvent?.Invoke(this, new ProcessInfoEventArgs { ProcessInfo = $"{gameSignature.LaunchExe} (PID = {running.Pid})" });
            });
            return true;
        });

        /// <summary>
        /// Copies the staging game info to production; refused without credentials or without the
        /// game in staging.
        /// </summary>
        public Task<PushToProductionUploadResult> PushGameInfoToProductionAsync(string userName, string password, Guid entryGuid) => this.Call(() =>
        {
            GameSignature gameInfo = null;
            var pushed = HasCredentials(userName, password) && this.service.Staging.TryGetValue(entryGuid, out gameInfo);
            if (pushed)
            {
                this.service.Production[entryGuid] = gameInfo.Clone<GameSignature>();
            }

            return new PushToProductionUploadResult { GameGuid = entryGuid, Status = pushed ? EgidUploadStatus.Succeeded : EgidUploadStatus.Failed };
        });

        public Task<GameScannerErrorCode> RemoveGameInLocalGameListAsync(GameSignature gameSignature) => this.Call(() =>
        {
            if (this.service.LocalGameList.RemoveAll(g => g.EntryGUID == gameSignature.EntryGUID) == 0)
            {
                return GameScannerErrorCode.E_NOT_FOUND;
            }

            this.RaiseLocalGameListUpdated();
            return GameScannerErrorCode.E_SUCCESS;
        });

        public Task<GameScannerErrorCode> RemoveGameInUserGameListAsync(GameSignature gameSignature) => this.Call(() =>
        {
            if (this.UserGameList.RemoveAll(g => g.EntryGUID == gameSignature.EntryGUID) == 0)
            {
                return GameScannerErrorCode.E_NOT_FOUND;
            }

            this.RaiseUserGameListUpdated();
            return GameScannerErrorCode.E_SUCCESS;
        });

        public Task<GameScannerErrorCode> SetAliasAsync(GameInfo gameInfo, string alias) => this.SetSetting(gameInfo, Alias, alias);

        public Task<GameScannerErrorCode> SetFavoriteStateAsync(GameInfo gameInfo, bool state) => this.SetSetting(gameInfo, Favorite, state);

        /// <summary>
        /// Takes a colour written as #RRGGBB or #AARRGGBB.
        /// </summary>
        public Task<GameScannerErrorCode> SetGameColorAsync(GameInfo gameInfo, string color)
        {
            return Regex.IsMatch(color, "^#([0-9A-Fa-f]{6}|[0-9A-Fa-f]{8})$")
                       ? this.SetSetting(gameInfo, GameColor, color)
                       : this.Call(() => GameScannerErrorCode.E_INVALID_PARAMETER);
        }

        public Task<GameScannerErrorCode> SetHiddenStateAsync(GameInfo gameInfo, bool state) => this.SetSetting(gameInfo, Hidden, state);

        public Task<GameScannerErrorCode> SetHwBoostStateAsync(GameInfo gameInfo, bool state) => this.SetSetting(gameInfo, HwBoost, state);

        public Task<GameScannerErrorCode> SetOverlayStateAsync(GameInfo gameInfo, bool state) => this.SetSetting(gameInfo, Overlay, state);

        public Task<GameScannerErrorCode> SetUserLaunchParametersAsync(GameInfo gameInfo, string launchParameters) => this.SetSetting(gameInfo, LaunchParameters, launchParameters);

        public Task<GameScannerErrorCode> SetWorkingDirectoryAsync(GameInfo gameInfo, string workingDirectory) => this.SetSetting(gameInfo, WorkingDirectory, workingDirectory);

        /// <summary>
        /// Scans the folder's Games subfolder in the background; refused while a scan runs.
        /// </summary>
        public Task<GameScannerErrorCode> StartScanAsync() => this.Call(() =>
        {
            if (this.service.ScanCancellation != null)
            {
                return GameScannerErrorCode.E_ALREADY_EXISTS;
            }

            var cancellation = this.service.ScanCancellation = new CancellationTokenSource();
            this.Post(() => this.ScanningStartedEvent?.Invoke(this, new GameScanningEventArgs()));
            Task.Run(() => this.Scan(cancellation.Token));
            return GameScannerErrorCode.E_SUCCESS;
        });

        public Task<GameScannerErrorCode> StopScanAsync() => this.Call(() =>
        {
            if (this.service.ScanCancellation == null)
            {
                return GameScannerErrorCode.E_NOT_FOUND;
            }

            this.service.ScanCancellation.Cancel();
            return GameScannerErrorCode.E_SUCCESS;
        });

        public Task<GameScannerErrorCode> UpdateDisplayIconAsync(GameInfo gameInfo, string imagePath)
        {
            return File.Exists(imagePath) ? this.SetSetting(gameInfo, DisplayIcon, imagePath) : this.Call(() => GameScannerErrorCode.E_FILE_NOT_FOUND);
        }

        /// <summary>
        /// Uploads the game info to the staging store; refused without credentials.
        /// </summary>
        public Task<GameInfoUploadResult> UpdateGameInfoAsync(string userName, string password, GameSignature gameInfo, EgidAccountType accountType) => this.Call(() =>
        {
            var uploaded = HasCredentials(userName, password);
            if (uploaded)
            {
                this.service.Staging[gameInfo.EntryGUID] = gameInfo.Clone<GameSignature>();
            }

            return new GameInfoUploadResult { GameInfo = gameInfo, Status = uploaded ? EgidUploadStatus.Succeeded : EgidUploadStatus.Failed };
        });

        /// <summary>
        /// The average of every third byte of the file, from the first, second and third on, as a
        /// colour #RRGGBB.
        /// </summary>
        private static string DefaultColor(string path)
        {
            var bytes = File.ReadAllBytes(path);
            var channels = Enumerable.Range(0, 3).Select(c =>
            {
                var channel = bytes.Where((b, i) => i % 3 == c).ToList();
                return channel.Count == 0 ? 0 : (int)channel.Average(b => b);
            });
            return "#" + string.Concat(channels.Select(c => c.ToString("X2")));
        }

        private static bool HasCredentials(string userName, string password) => !string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(password);

        private static GameSignatureList ReadGzList(string path)
        {
            using (var stream = new GZipStream(File.OpenRead(path), CompressionMode.Decompress))
            {
                return GameManagerServiceStandIn.ReadXml<GameSignatureList>(stream);
            }
        }

        private static GameSettings ToGameSettings(Guid entryGuid, GameRecord record) => new GameSettings
        {
            INFO_EntryGUID = entryGuid,
            INFO_DisplayName = record.DisplayName,
            ATT_GameColor = record.Settings.GetValueOrDefault(GameColor) as string,
        };

        private GameScannerErrorCode AddToUserGameList(GameSignature game)
        {
            this.UserGameList.Add(game);
            this.RaiseUserGameListUpdated();
            return GameScannerErrorCode.E_SUCCESS;
        }

        /// <summary>
        /// Runs a call on the service's state, under its lock. A disconnected client refuses every
        /// call, and a call that throws gives a faulted task.
        /// </summary>
        private Task<T> Call<T>(Func<T> work)
        {
            if (!this.connected)
            {
                return Task.FromException<T>(new InvalidOperationException("The client is not connected to the game manager service."));
            }

            try
            {
                lock (this.service)
                {
                    return Task.FromResult(work());
                }
            }
            catch (Exception e)
            {
                return Task.FromException<T>(e);
            }
        }

        private Task<T> GetSetting<T>(GameInfo gameInfo, string name) => this.Call(() => this.Record(gameInfo).Settings.TryGetValue(name, out var value) ? (T)value : default);

        private Task<GameAttributeState> GetState(GameInfo gameInfo, string name) => this.Call(() => this.Record(gameInfo).Settings.TryGetValue(name, out var value)
                                                                                                      ? (bool)value ? GameAttributeState.E_TRUE : GameAttributeState.E_FALSE
                                                                                                      : GameAttributeState.E_DEFAULT);

        private void OnGameExited(GameSignatureWithPid stopped, DateTime started)
        {
            GameSignature gameSignature;
            var duration = DateTime.Now - started;
            lock (this.service)
            {
                gameSignature = stopped.Signature;
                this.service.RunningGames.Remove(stopped);
                var record = this.Record(gameSignature.EntryGUID, gameSignature.DisplayName);
                record.PlayedSeconds += (int)duration.TotalSeconds;
                record.LastInteract = this.service.InteractTimes[gameSignature.EntryGUID] = DateTime.Now;
            }

            this.Post(() =>
            {
                this.GameStoppedEvent?.Invoke(this, new GameSignatureEventArgs { GameSignature = gameSignature });
                this.GameStoppedWithPidEvent?.Invoke(this, new GameSignatureWithPidEventArgs { GameSignatureWithPid = stopped });
                this.GameStoppedWithDurationEvent?.Invoke(this, new GameSignatureWithDurationEventArgs { GameSignatureWithDuration = new GameSignatureWithDuration { Signature = gameSignature, Duration = duration } });
                this.ProcessStoppedEvent?.Invoke(this, new ProcessInfoEventArgs { ProcessInfo = $"{gameSignature.LaunchExe} (PID = {stopped.Pid})" });
            });
        }

        /// <summary>
        /// Raises an event on the client's context, or at once where there is none.
        /// </summary>
        private void Post(Action raise)
        {
            if (this.synchronizationContext != null)
            {
                this.synchronizationContext.Post(_ => raise(), null);
            }
            else
            {
                raise();
            }
        }

        private void RaiseDownloadStatus(EgidDownloadStatus status, string errorMessage)
        {
            this.Post(() => this.NotifyMglDownloadStatusEvent?.Invoke(this, new EgidDownloadNotifyStatusEventArgs { Status = status, ErrorMessage = errorMessage }));
        }

        private void RaiseLocalGameListUpdated()
        {
            var games = GameManagerServiceStandIn.Copy(this.service.LocalGameList);
            this.Post(() => this.LocalGameListXmlUpdatedEvent?.Invoke(this, new GameSignatureListEventArgs { GameSignatures = games }));
        }

        private void RaiseSettingsUpdated(Guid entryGuid, GameRecord record)
        {
            var settings = ToGameSettings(entryGuid, record);
            this.Post(() => this.GameSettingsListUpdatedEvent?.Invoke(this, new GameSettingsListWithUserIdEventArgs { UserId = this.userId, GameSettings = settings }));
        }

        private void RaiseUserGameListUpdated()
        {
            var games = GameManagerServiceStandIn.Copy(this.UserGameList);
            this.Post(() => this.UserGameListXmlUpdatedEvent?.Invoke(this, new GameSignatureListWithUserIdEventArgs { GameSignatures = games }));
        }

        private IEnumerable<GameLastPlayedInfo> RecentPlayedGames()
        {
            return this.UserRecords().Where(r => r.Value.PlayCount > 0)
                       .OrderByDescending(r => r.Value.LastPlayed)
                       .Select(r => new GameLastPlayedInfo { EntryGUID = r.Key, DisplayName = r.Value.DisplayName, LastPlayed = r.Value.LastPlayed });
        }

        private GameRecord Record(GameInfo gameInfo) => this.Record(gameInfo.EntryGUID, gameInfo.DisplayName);

        /// <summary>
        /// This user's record of the game, made on first use.
        /// </summary>
        private GameRecord Record(Guid entryGuid, string displayName)
        {
            if (!this.service.Records.TryGetValue((this.userId, entryGuid), out var record))
            {
                record = new GameRecord();
                this.service.Records.Add((this.userId, entryGuid), record);
            }

            record.DisplayName = displayName ?? record.DisplayName;
            return record;
        }

        /// <summary>
        /// Lists the folder's Games subfolder: each .exe is a game, keeping the EntryGUID of a game
        /// already in the local game list. A stopped scan leaves the list as it was.
        /// </summary>
        private void Scan(CancellationToken cancellation)
        {
            var found = new List<GameSignature>();
            try
            {
                var gamesFolder = Path.Combine(this.service.Folder, "Games");
                var files = Directory.Exists(gamesFolder) ? Directory.EnumerateFiles(gamesFolder, "*.exe", SearchOption.AllDirectories) : Enumerable.Empty<string>();
                foreach (var file in files.TakeWhile(_ => !cancellation.IsCancellationRequested))
                {
                    GameSignature game;
                    lock (this.service)
                    {
                        game = this.service.LocalGameList.FirstOrDefault(g => string.Equals(g.LaunchExe, file, StringComparison.OrdinalIgnoreCase))
                               ?? new GameSignature { EntryGUID = Guid.NewGuid(), DisplayName = Path.GetFileNameWithoutExtension(file), LaunchExe = file };
                    }

                    found.Add(game);
                    var foundGame = game.Clone<GameSignature>();
                    this.Post(() => this.GameFoundEvent?.Invoke(this, new GameSignatureEventArgs { GameSignature = foundGame }));
                }
            }
            finally
            {
                var completed = !cancellation.IsCancellationRequested;
                var foundGames = GameManagerServiceStandIn.Copy(found);
                lock (this.service)
                {
                    if (completed)
                    {
                        this.service.LocalGameList = found;
                        this.RaiseLocalGameListUpdated();
                    }

                    this.service.ScanCancellation = null;
                }

                this.Post(() =>
                {
                    this.GameScanFinishedEvent?.Invoke(this, new ScannedGameSignatureListEventArgs { ScanCompleted = completed, GameSignatures = foundGames });
                    this.ScanningFinishedEvent?.Invoke(this, new GameScanningEventArgs());
                });
            }
        }

        /// <summary>
        /// Stores one setting of the game, then reports the game's settings and, where the game is
        /// in the local or user game list, the change of its signature.
        /// </summary>
        private Task<GameScannerErrorCode> SetSetting(GameInfo gameInfo, string name, object value) => this.Call(() =>
        {
            var record = this.Record(gameInfo);
            record.Settings[name] = value;
            this.RaiseSettingsUpdated(gameInfo.EntryGUID, record);

            var local = this.service.LocalGameList.FirstOrDefault(g => g.EntryGUID == gameInfo.EntryGUID)?.Clone<GameSignature>();
            var user = this.UserGameList.FirstOrDefault(g => g.EntryGUID == gameInfo.EntryGUID)?.Clone<GameSignature>();
            this.Post(() =>
            {
                if (local != null)
                {
                    this.LocalGameSignatureUpdatedEvent?.Invoke(this, new GameSignatureUpdatedEventArgs { GameSignature = local, PropertyName = name });
                }

                if (user != null)
                {
                    this.UserGameSignatureUpdatedEvent?.Invoke(this, new GameSignatureUpdatedEventArgs { GameSignature = user, PropertyName = name });
                }
            });
            return GameScannerErrorCode.E_SUCCESS;
        });

        private IEnumerable<KeyValuePair<Guid, GameRecord>> UserRecords()
        {
            return this.service.Records.Where(r => r.Key.UserId == this.userId).Select(r => new KeyValuePair<Guid, GameRecord>(r.Key.EntryGuid, r.Value));
        }
    }
}
