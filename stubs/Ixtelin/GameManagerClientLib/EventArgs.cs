// Stand-in for the maker's Ixtelin.GameManagerClientLib library, which can't be had: the
// arguments of the client's events.
namespace Ixtelin.GameManagerClientLib
{
    using System;
    using System.Collections.Generic;
    using Ixtelin.GameScannerCommon;

    public class ChildStartedEventArgs : EventArgs
    {
        public string ChildStartPathPid { get; set; }
    }

    /// <summary>
    /// The download state of the latest master game list.
    /// </summary>
    public enum EgidDownloadStatus
    {
        Started,
        Succeeded,
        Failed,
    }

    public class EgidDownloadNotifyStatusEventArgs : EventArgs
    {
        public string ErrorMessage { get; set; }

        public EgidDownloadStatus Status { get; set; }
    }

    public class GameListPathEventArgs : EventArgs
    {
        public string GameListPath { get; set; }
    }

    public class GameScanningEventArgs : EventArgs
    {
    }

    public class GameSettingsListWithUserIdEventArgs : EventArgs
    {
        /// <summary>
        /// The settings of the one game that changed.
        /// </summary>
        public GameSettings GameSettings { get; set; }

        public string UserId { get; set; }
    }

    public class GameSignatureEventArgs : EventArgs
    {
        public GameSignature GameSignature { get; set; }
    }

    public class GameSignatureListEventArgs : EventArgs
    {
        public List<GameSignature> GameSignatures { get; set; }
    }

    public class GameSignatureListWithUserIdEventArgs : EventArgs
    {
        public List<GameSignature> GameSignatures { get; set; }
    }

    public class GameSignatureUpdatedEventArgs : EventArgs
    {
        public GameSignature GameSignature { get; set; }

        public string PropertyName { get; set; }
    }

    public class GameSignatureWithDurationEventArgs : EventArgs
    {
        public GameSignatureWithDuration GameSignatureWithDuration { get; set; }
    }

    public class GameSignatureWithPathEventArgs : EventArgs
    {
        public GameSignatureWithPath GameSignatureWithPath { get; set; }
    }

    public class GameSignatureWithPidEventArgs : EventArgs
    {
        public GameSignatureWithPid GameSignatureWithPid { get; set; }
    }

    public class MessageEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class ProcessInfoEventArgs : EventArgs
    {
        public string ProcessInfo { get; set; }
    }

    public class ScannedGameSignatureListEventArgs : EventArgs
    {
        public List<GameSignature> GameSignatures { get; set; }

        /// <summary>
        /// False when the scan was stopped before the end.
        /// </summary>
        public bool ScanCompleted { get; set; }
    }

    public class ServiceSettingsUpdatedEventArgs : EventArgs
    {
        public string ServiceSettings { get; set; }
    }
}
