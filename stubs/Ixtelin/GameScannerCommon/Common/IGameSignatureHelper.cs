// Stand-in for the maker's Ixtelin.GameScannerCommon.Common library, which can't be had: helpers
// for signature fields.
namespace Ixtelin.GameScannerCommon.Common
{
    using System.Collections.Generic;

    /// <summary>
    /// Reads signature fields.
    /// </summary>
    public interface IGameSignatureHelper
    {
        /// <summary>
        /// The paths of a field that holds several, separated by '|'.
        /// </summary>
        IEnumerable<string> GetComponents(string field);
    }

    public class GameSignatureHelper : IGameSignatureHelper
    {
        public IEnumerable<string> GetComponents(string field)
        {
            return field.Split('|');
        }
    }
}
