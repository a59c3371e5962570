using System.Security.Cryptography;

namespace System
{
    public static class RandomValue
    {
        /// <summary>
        /// random string of length drawn from chars, by a cryptographic random source.
        /// </summary>
        public static string GetRandomString(int length, string chars)
        {
            return RandomNumberGenerator.GetString(chars, length);
        }
    }
}
