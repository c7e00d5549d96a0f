/*
 * Computes an HMAC-SHA1 digest of a buffer under the given key. The 20-byte result comes from a
 * hasher that is disposed right after use.
 */
using System.Security.Cryptography;
using BravoLia.Commons.Abstractions;

namespace BravoLia.Runner.Android.Specific
{
    public class CryptographySecurity : ICryptographySecurity
    {
        #region ICryptographySecurity Implementation

        public byte[] ComputeHMACSHA1Hash(byte[] compositeKey, byte[] buffer)
        {
            using (HashAlgorithm sha1 = new HMACSHA1(compositeKey))
            {
                return sha1.ComputeHash(buffer);
            }
        }
        #endregion
    }
}
