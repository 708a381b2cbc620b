// Stand-in for the maker's Ixtelin.GameScannerCommon.Common library, which can't be had: the
// result codes of the service's calls.
namespace Ixtelin.GameScannerCommon.Common
{
    /// <summary>
    /// The result of a call that changes the service's state.
    /// </summary>
    public enum GameScannerErrorCode
    {
        E_SUCCESS,
        E_ALREADY_EXISTS,
        E_FILE_NOT_FOUND,
        E_INVALID_PARAMETER,
        E_NOT_FOUND,
    }

    /// <summary>
    /// A per-game switch: unset reads E_DEFAULT.
    /// </summary>
    public enum GameAttributeState
    {
        E_DEFAULT,
        E_FALSE,
        E_TRUE,
    }
}
