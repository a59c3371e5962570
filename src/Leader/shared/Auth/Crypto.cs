using System.Security.Cryptography;
using System.Text;

namespace System
{
    public static class Crypto
    {
        /// <summary>
        /// key and IV sizes (bytes) of TripleDES.
        /// </summary>
        public static readonly (int Key, int IV) TripleDES = (24, 8);

        public static byte[] SHA512(byte[] data)
        {
            return System.Security.Cryptography.SHA512.HashData(data);
        }

        /// <summary>
        /// encrypt text with algorithm T, key and IV hashed from the strings to the given sizes.
        /// </summary>
        public static byte[] Encrypt<T>((int Key, int IV) size, string text, string key, string iv, Encoding encoding)
            where T : SymmetricAlgorithm, new()
        {
            using var algorithm = new T();
            algorithm.Key = SHA512(encoding.GetBytes(key))[..size.Key];
            algorithm.IV = SHA512(encoding.GetBytes(iv))[..size.IV];
            using var encryptor = algorithm.CreateEncryptor();
            var data = encoding.GetBytes(text);
            return encryptor.TransformFinalBlock(data, 0, data.Length);
        }
    }
}
