// Stand-in for the maker's Ixtelin.GameScannerCommon library, which can't be had: a game's
// signature, as the service lists it and the master game list (MGL) holds it.
namespace Ixtelin.GameScannerCommon
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Xml.Serialization;

    /// <summary>
    /// Everything known about one game. XML-serializable: signatures and lists of them are saved
    /// and loaded as XML.
    /// </summary>
    public class GameSignature
    {
        /// <summary>
        /// The store a game comes from.
        /// </summary>
        public enum GameSourceEx
        {
            E_GAMESOURCEEX_UNKNOWN,
            E_GAMESOURCEEX_STEAM,
            E_GAMESOURCEEX_GOG,
            E_GAMESOURCEEX_UPLAY,
        }

        /// <summary>
        /// How the overlay starts for a game.
        /// </summary>
        public enum OverlayDefaultSetting
        {
            era_EnabledByDefault,
        }

        public string DefaultFolder { get; set; }

        public string DefaultFolder32 { get; set; }

        public string DefaultFolderExe { get; set; }

        public string DefaultFolderExe32 { get; set; }

        public string DisplayName { get; set; }

        /// <summary>
        /// Identifies the entry in the MGL and in the game-info database.
        /// </summary>
        public Guid EntryGUID { get; set; }

        public Guid GameGUID { get; set; }

        /// <summary>
        /// "65536" marks an anti-cheat game.
        /// </summary>
        public string GameInfoRIG { get; set; }

        /// <summary>
        /// The graphics APIs the game renders with, such as "dx11 dx12".
        /// </summary>
        public string GameRenders { get; set; }

        public string GameTitle { get; set; }

        /// <summary>
        /// "1" when the entry belongs in the MGL.
        /// </summary>
        public string IncludeInMgl { get; set; }

        /// <summary>
        /// The installed executable; specific to one machine, so the MGL does not carry it.
        /// </summary>
        public string LaunchExe { get; set; }

        public string LaunchHelper { get; set; }

        public OverlayDefaultSetting OverlayDefault { get; set; }

        public string OverlayEnabled { get; set; }

        public string OverlayTrackingOption01 { get; set; }

        public string RegistryKey { get; set; }

        public string RunningExe { get; set; }

        public GameSourceEx SourceEx { get; set; }

        /// <summary>
        /// A deep copy, made through XML.
        /// </summary>
        public T Clone<T>() where T : GameSignature
        {
            var serializer = new XmlSerializer(typeof(T));
            using (var stream = new MemoryStream())
            {
                serializer.Serialize(stream, this);
                stream.Position = 0;
                return (T)serializer.Deserialize(stream);
            }
        }

        /// <summary>
        /// True when every property of the other signature is equal to this one's.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is GameSignature other && typeof(GameSignature).GetProperties().All(property => Equals(property.GetValue(this), property.GetValue(other)));
        }

        /// <summary>
        /// From the EntryGUID alone, which equal signatures share and which an edit never changes.
        /// </summary>
        public override int GetHashCode()
        {
            return this.EntryGUID.GetHashCode();
        }

        /// <summary>
        /// Copies every field of the source into this signature.
        /// </summary>
        public void CopyAllGameSignatureSettings(GameSignature source)
        {
            this.CopyFrom(source, true);
        }

        /// <summary>
        /// Copies every field of the source but the install-specific LaunchExe into this signature.
        /// </summary>
        public void CopyGameSignatureSettingsForMgl(GameSignature source)
        {
            this.CopyFrom(source, false);
        }

        private void CopyFrom(GameSignature source, bool withLaunchExe)
        {
            foreach (var property in typeof(GameSignature).GetProperties())
            {
                if (withLaunchExe || property.Name != nameof(this.LaunchExe))
                {
                    property.SetValue(this, property.GetValue(source));
                }
            }
        }
    }
}
