// Stand-in for the maker's Ixtelin.GameScannerCommon.Common library, which can't be had: the
// serializers that save and read signatures and game lists.
namespace Ixtelin.GameScannerCommon.Common
{
    using System.Security.Cryptography;

    /// <summary>
    /// Writes and reads objects as XML files.
    /// </summary>
    public interface IXmlSerializer
    {
        /// <summary>
        /// Reads an object from an XML file. With <paramref name="returnNullOnError"/>, a missing
        /// or unreadable file gives null instead of an exception.
        /// </summary>
        T DeserializePath<T>(string path, bool returnNullOnError) where T : class;

        void Serialize<T>(T obj, string path);
    }

    /// <summary>
    /// Writes objects as AES-encrypted XML files.
    /// </summary>
    public interface ICryptoXmlSerializer
    {
        void Serialize<T>(Aes aes, T obj, string path);
    }

    /// <summary>
    /// The serializers the program uses.
    /// </summary>
    public interface ISerializers
    {
        ICryptoXmlSerializer CryptoXmlSerializer { get; }

        IXmlSerializer XmlSerializer { get; }
    }
}
