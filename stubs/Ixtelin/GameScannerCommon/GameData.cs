// Stand-in for the maker's Ixtelin.GameScannerCommon library, which can't be had: the lists and
// records that the service hands out. XML-serializable, since they are saved and read as XML.
namespace Ixtelin.GameScannerCommon
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A master game list and its version.
    /// </summary>
    public class GameSignatureList
    {
        public GameListInfo Info { get; set; }

        public List<GameSignature> SignatureList { get; set; } = new List<GameSignature>();
    }

    /// <summary>
    /// The version of a master game list, and the oldest service that can read it.
    /// </summary>
    public class GameListInfo
    {
        public string MinimumCompatibleServerVersion { get; set; }

        public string Version { get; set; }
    }

    /// <summary>
    /// One game's user settings.
    /// </summary>
    public class GameSettings
    {
        public string ATT_GameColor { get; set; }

        public string INFO_DisplayName { get; set; }

        public Guid INFO_EntryGUID { get; set; }

        public override string ToString()
        {
            return $"{this.INFO_DisplayName} - {this.INFO_EntryGUID}: {nameof(this.ATT_GameColor)} = {this.ATT_GameColor}";
        }
    }

    /// <summary>
    /// The settings of every game of one user that has any.
    /// </summary>
    public class GameSettingsList
    {
        public List<GameSettings> SettingsList { get; set; } = new List<GameSettings>();

        public string UserId { get; set; }
    }

    /// <summary>
    /// Names a game in the per-game calls.
    /// </summary>
    public class GameInfo
    {
        public GameInfo(GameSignature gameSignature)
        {
            this.EntryGUID = gameSignature.EntryGUID;
            this.DisplayName = gameSignature.DisplayName;
        }

        public string DisplayName { get; }

        public Guid EntryGUID { get; }
    }

    /// <summary>
    /// When a user last played a game.
    /// </summary>
    public class GameLastPlayedInfo
    {
        public string DisplayName { get; set; }

        public Guid EntryGUID { get; set; }

        public DateTime LastPlayed { get; set; }

        public override string ToString()
        {
            return $"{this.DisplayName} - {this.EntryGUID}: {this.LastPlayed}";
        }
    }

    /// <summary>
    /// An installed Windows Store app.
    /// </summary>
    public class UwpAppInfo
    {
        public string DisplayName { get; set; }
    }

    /// <summary>
    /// A running game and its process id.
    /// </summary>
    public class GameSignatureWithPid
    {
        public int Pid { get; set; }

        public GameSignature Signature { get; set; }
    }

    /// <summary>
    /// A stopped game and how long it ran.
    /// </summary>
    public class GameSignatureWithDuration
    {
        public TimeSpan Duration { get; set; }

        public GameSignature Signature { get; set; }
    }

    /// <summary>
    /// A game and the path of its launcher.
    /// </summary>
    public class GameSignatureWithPath
    {
        public string Path { get; set; }

        public GameSignature Signature { get; set; }
    }
}
