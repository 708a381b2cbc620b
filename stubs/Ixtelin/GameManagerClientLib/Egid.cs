// Stand-in for the maker's Ixtelin.GameManagerClientLib library, which can't be had: the results
// of uploads to the game-info database (EGID).
namespace Ixtelin.GameManagerClientLib
{
    using System;
    using Ixtelin.GameScannerCommon;

    /// <summary>
    /// The account the EGID credentials belong to.
    /// </summary>
    public enum EgidAccountType
    {
        Production,
    }

    public enum EgidUploadStatus
    {
        Succeeded,
        Failed,
    }

    /// <summary>
    /// The result of uploading one game info to the staging store.
    /// </summary>
    public class GameInfoUploadResult
    {
        public GameSignature GameInfo { get; set; }

        public EgidUploadStatus Status { get; set; }
    }

    /// <summary>
    /// The result of pushing one staging game info to production.
    /// </summary>
    public class PushToProductionUploadResult
    {
        public Guid GameGuid { get; set; }

        public EgidUploadStatus Status { get; set; }
    }
}
