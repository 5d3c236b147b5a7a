namespace Ixdalin.Csr.Cryptography;

using System;
using System.IO;
using static System.Buffer;
using static System.BitConverter;
using static System.Array;
using System.Security.Cryptography;

public class AesCrypto : ICryptographer
{
    private readonly AesCryptoServiceProvider _cryptographer;

    /// <summary>
    ///     Initialize crypto provider with a key </summary>
    /// <param name="key">Key to be used to encrypt/decrypt </param>
    public AesCrypto(byte[] key)
    {
        _cryptographer = new AesCryptoServiceProvider
        {
            Key = key,
            Mode = CipherMode.CBC,
            Padding = PaddingMode.Zeros
        };
    }

    /// <summary>
    ///     Is this instance of ICryptographer used for encryption type encryptorType?
    /// </summary>
    /// <param name="cryptographerType">encryptorType to test</param>
    /// <returns>
    ///     true - if <paramref name="cryptographerType"/> matches this
    ///     instance of ICryptographer
    /// </returns>
    public bool CryptographerFor(CryptographerTypes cryptographerType) => cryptographerType == CryptographerTypes.Aes;

    /// <summary>
    ///     Encrypt bytes </summary>
    /// <param name="unencryptedBytes">Bytes to encrypt</param>
    /// <returns>
    ///     encrypted bytes
    ///       First 16 bytes are the initialization vector (IV)
    ///       Next 2 bytes are the length of the unencrypted bytes.
    ///       Remaining bytes are the encrypted bytes.
    /// </returns>
    /// <remarks>
    ///     "Zero-padding is the only one that the AES tests expect." 
    ///         (http://codereview.stackexchange.com/a/54027)
    /// </remarks>
    public byte[] Encrypt(byte[] unencryptedBytes)
    {
        byte[] encryptedBytes;

        // Each message gets its own random initialization vector
        _cryptographer.GenerateIV();

        using (var encryptedStream = new MemoryStream())
        using (var encryptionTransform = new CryptoStream(encryptedStream, _cryptographer.CreateEncryptor(), CryptoStreamMode.Write))
        {
            encryptionTransform.Write(unencryptedBytes, 0, unencryptedBytes.Length);
            encryptionTransform.FlushFinalBlock();
            encryptedBytes = encryptedStream.ToArray();
        }

        byte[] encryptedBytesWithIv = new byte[_cryptographer.IV.Length + 2 + encryptedBytes.Length];

        // First 16 bytes are initialization vector
        BlockCopy(_cryptographer.IV, 0, encryptedBytesWithIv, 0, _cryptographer.IV.Length);
        // second two bytes are length of unencrypted bytes
        byte[] unencryptedLength = GetBytes((UInt16) unencryptedBytes.Length);
        Reverse(unencryptedLength);
        BlockCopy(unencryptedLength, 0, encryptedBytesWithIv, _cryptographer.IV.Length, 2);
        // Append the encrypted bytes
        BlockCopy(encryptedBytes, 0, encryptedBytesWithIv, _cryptographer.IV.Length + 2, encryptedBytes.Length);

        return encryptedBytesWithIv;
    }

    /// <summary>
    ///     Decrypt bytes </summary>
    /// <param name="encryptedBytes">Bytes to decrypt</param>
    /// <returns>
    ///     decrypted bytes 
    /// </returns>
    public byte[] Decrypt(byte[] encryptedBytes)
    {
        // Initialization vector (IV) is first 16 bytes
        byte[] initializationVector = new byte[16];
        BlockCopy(encryptedBytes, 0, initializationVector, 0, 16);

        // Next two bytes are the length of the unencrypted bytes (copied, so the caller's array stays as it was)
        byte[] lengthBytes = { encryptedBytes[16], encryptedBytes[17] };
        if (IsLittleEndian)
            Reverse(lengthBytes);
        UInt16 unencryptedLength = ToUInt16(lengthBytes, 0);

        // Remaining bytes are the encrypted bytes (slice them out)
        byte[] encryptedBytesOnly = new byte[encryptedBytes.Length - 18];
        BlockCopy(encryptedBytes, 18, encryptedBytesOnly, 0, encryptedBytesOnly.Length);
        // Create a target the same size since the decrypted bytes will have zero-padding
        byte[] decryptedBytes = new byte[encryptedBytesOnly.Length];

        // Decrypt
        _cryptographer.IV = initializationVector;
        ICryptoTransform decryptor = _cryptographer.CreateDecryptor();
        using var memoryStream = new MemoryStream(encryptedBytesOnly);
        using var decryptionStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read);
        // Read may return fewer bytes than asked for, so read until the target is full or the stream ends
        int totalRead = 0, read;
        while (totalRead < decryptedBytes.Length && (read = decryptionStream.Read(decryptedBytes, totalRead, decryptedBytes.Length - totalRead)) > 0)
            totalRead += read;

        var decryptedBytesSized = new byte[unencryptedLength];
        BlockCopy(decryptedBytes, 0, decryptedBytesSized, 0, unencryptedLength);

        return decryptedBytesSized;
    }
}
