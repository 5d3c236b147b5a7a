/*
 * Names the cipher kinds that CryptographerFor implementations match against.
 */
namespace Ixdalin.Csr.Cryptography;
public enum CryptographerTypes { None, Aes }
