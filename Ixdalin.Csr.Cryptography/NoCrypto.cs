/*
 * Passes bytes through unchanged as the ICryptographer that matches CryptographerTypes.None.
 */
namespace Ixdalin.Csr.Cryptography;

public class NoCrypto : ICryptographer
{
    public bool CryptographerFor(CryptographerTypes cryptographerType) => cryptographerType == CryptographerTypes.None;

    /// <summary>
    /// Returns the caller's array itself, not a copy.
    /// </summary>
    public byte[] Encrypt(byte[] unencryptedBytes) => unencryptedBytes;

    public byte[] Decrypt(byte[] encryptedBytes) => encryptedBytes;
}
