// Stand-in for the maker's Ixtelin.GameScannerCommon.Common library, which can't be had: XML and
// AES-encrypted XML files, written with the framework's XmlSerializer.
namespace Ixtelin.GameScannerCommon.Common
{
    using System;
    using System.IO;
    using System.Security.Cryptography;

    /// <summary>
    /// The XML and encrypted XML file serializers.
    /// </summary>
    public class Serializers : ISerializers
    {
        public ICryptoXmlSerializer CryptoXmlSerializer { get; } = new CryptoXmlFileSerializer();

        public IXmlSerializer XmlSerializer { get; } = new XmlFileSerializer();

        private class XmlFileSerializer : IXmlSerializer
        {
            public T DeserializePath<T>(string path, bool returnNullOnError) where T : class
            {
                try
                {
                    using (var stream = File.OpenRead(path))
                    {
                        return (T)new System.Xml.Serialization.XmlSerializer(typeof(T)).Deserialize(stream);
                    }
                }
                catch (Exception) when (returnNullOnError)
                {
                    return null;
                }
            }

            public void Serialize<T>(T obj, string path)
            {
                using (var stream = File.Create(path))
                {
                    new System.Xml.Serialization.XmlSerializer(typeof(T)).Serialize(stream, obj);
                }
            }
        }

        private class CryptoXmlFileSerializer : ICryptoXmlSerializer
        {
            /// <summary>
            /// Encrypts with the key and IV of the Aes handed in.
            /// </summary>
            public void Serialize<T>(Aes aes, T obj, string path)
            {
                using (var stream = File.Create(path))
                using (var cryptoStream = new CryptoStream(stream, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    new System.Xml.Serialization.XmlSerializer(typeof(T)).Serialize(cryptoStream, obj);
                }
            }
        }
    }
}
