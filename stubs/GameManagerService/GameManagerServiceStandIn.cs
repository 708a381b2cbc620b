// Plain in-process stand-in for the game manager service (a Windows host service that scans the
// machine, launches games and talks to remote game-info servers), which is not rebuilt. It keeps
// the service's state in memory and reads its inputs from one folder.
namespace GameManagerService
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Xml.Serialization;
    using Ixtelin.GameManagerClientLib;
    using Ixtelin.GameScannerCommon;

    /// <summary>
    /// The service's state, shared by every client it hands out. The folder holds its inputs:
    /// <c>Games\</c> (the .exe files a scan finds), <c>LatestMasterGameList.gz</c> (what
    /// DownloadLatestMgl reads), <c>UwpApps.xml</c> (the installed UWP apps),
    /// <c>GameInfoStaging.xml</c> and <c>GameInfoProduction.xml</c> (the game-info stores), and
    /// gets <c>Data\&lt;userId&gt;\</c> on connect.
    /// </summary>
    public class GameManagerServiceStandIn : IGameManagerClientFactory
    {
        /// <summary>
        /// The environment variable that names the service's folder.
        /// </summary>
        public const string FolderVariable = "GMS_STANDIN_FOLDER";

        /// <summary>
        /// The service's folder from <see cref="FolderVariable"/>, else the service's own folder,
        /// CommonApplicationData\Ixtelin\GameManager3.
        /// </summary>
        public GameManagerServiceStandIn()
            : this(Environment.GetEnvironmentVariable(FolderVariable) ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Ixtelin", "GameManager3"))
        {
        }

        public GameManagerServiceStandIn(string folder)
        {
            this.Folder = folder;
            this.Staging = ReadStore(Path.Combine(folder, "GameInfoStaging.xml"));
            this.Production = ReadStore(Path.Combine(folder, "GameInfoProduction.xml"));
        }

        internal string Folder { get; }

        /// <summary>The games the last completed scan found on the machine.</summary>
        internal List<GameSignature> LocalGameList { get; set; } = new List<GameSignature>();

        /// <summary>What DownloadLatestMgl read last; null before the first download.</summary>
        internal GameSignatureList MasterGameList { get; set; }

        /// <summary>The last time any user started or stopped each game.</summary>
        internal Dictionary<Guid, DateTime> InteractTimes { get; } = new Dictionary<Guid, DateTime>();

        internal Dictionary<Guid, GameSignature> Production { get; }

        /// <summary>Each user's settings and play data, per game.</summary>
        internal Dictionary<(string UserId, Guid EntryGuid), GameRecord> Records { get; } = new Dictionary<(string, Guid), GameRecord>();

        internal List<GameSignatureWithPid> RunningGames { get; } = new List<GameSignatureWithPid>();

        /// <summary>Set while a scan runs.</summary>
        internal CancellationTokenSource ScanCancellation { get; set; }

        internal Dictionary<Guid, GameSignature> Staging { get; }

        internal Dictionary<string, List<GameSignature>> UserGameLists { get; } = new Dictionary<string, List<GameSignature>>();

        public Task<IGameManagerClient> CreateGameManagerClientAsync(string appName, string userId)
        {
            Directory.CreateDirectory(Path.Combine(this.Folder, "Data", userId));
            return Task.FromResult<IGameManagerClient>(new GameManagerServiceStandInClient(this, userId));
        }

        /// <summary>
        /// A deep copy, made through XML, as a real service's answers cross a process boundary.
        /// </summary>
        internal static T Copy<T>(T value)
        {
            using (var stream = new MemoryStream())
            {
                new XmlSerializer(typeof(T)).Serialize(stream, value);
                stream.Position = 0;
                return ReadXml<T>(stream);
            }
        }

        internal static T ReadXml<T>(Stream stream)
        {
            return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
        }

        private static Dictionary<Guid, GameSignature> ReadStore(string path)
        {
            var store = new Dictionary<Guid, GameSignature>();
            if (File.Exists(path))
            {
                using (var stream = File.OpenRead(path))
                {
                    foreach (var gameInfo in ReadXml<GameSignatureList>(stream).SignatureList)
                    {
                        store[gameInfo.EntryGUID] = gameInfo;
                    }
                }
            }

            return store;
        }
    }

    /// <summary>
    /// One user's settings and play data for one game.
    /// </summary>
    internal class GameRecord
    {
        public string DisplayName { get; set; }

        public DateTime LastInteract { get; set; }

        public DateTime LastPlayed { get; set; }

        public int PlayCount { get; set; }

        public int PlayedSeconds { get; set; }

        /// <summary>The settings made on the game, by name: strings, and bools for the switches.</summary>
        public Dictionary<string, object> Settings { get; } = new Dictionary<string, object>();
    }
}
