namespace Ixdalin.Csr.Cryptography;
/// <summary>
/// Implementations are chosen through CryptographerFor, and Decrypt has to undo Encrypt so data
/// round-trips. The returned array may be the input array itself, as NoCrypto shows.
/// </summary>
public interface ICryptographer
{
    /// <summary>
    ///     Is this instance of ICryptographer used for encryption type encryptorType?
    /// </summary>
    /// <param name="cryptographerType">encryptorType to test</param>
    /// <returns>
    ///     true - if <paramref name="cryptographerType"/> matches this
    ///     instance of ICryptographer
    /// </returns>
    bool CryptographerFor(CryptographerTypes cryptographerType);

    /// <summary>
    ///     Encrypt bytes </summary>
    /// <param name="unencryptedBytes">Bytes to encrypt</param>
    /// <returns>
    ///     encrypted bytes
    /// </returns>
    byte[] Encrypt(byte[] unencryptedBytes);

    /// <summary>
    ///     Decrypt bytes </summary>
    /// <param name="encryptedBytes">Bytes to decrypt</param>
    /// <returns>
    ///     decrypted bytes
    /// </returns>
    byte[] Decrypt(byte[] encryptedBytes);
}
