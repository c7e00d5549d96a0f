using System;

namespace BravoLia.Commons.Abstractions
{
    /// <summary>
    /// Platform cryptography, used to sign the OAuth 1.0a requests.
    /// </summary>
    public interface ICryptographySecurity
    {
        byte[] ComputeHMACSHA1Hash(byte[] compositeKey, byte[] buffer);
    }
}
