// Stand-in for the ABP package Volo.Abp.Security, which is not served here: encrypts and decrypts text.
namespace Volo.Abp.Security.Encryption;

public interface IStringEncryptionService
{
    /// <summary>
    /// Returns the encrypted text as base64; null stays null.
    /// </summary>
    string Encrypt(string plainText);

    /// <summary>
    /// Reverses <see cref="Encrypt"/>; throws for text that it did not make with the same pass phrase.
    /// </summary>
    string Decrypt(string cipherText);
}
