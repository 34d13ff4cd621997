// Stand-in for the ABP package Volo.Abp.Security, which is not served here: AES-GCM encryption of text.
using System.Security.Cryptography;
using System.Text;
using Microsoft.Extensions.Options;

namespace Volo.Abp.Security.Encryption;

/// <summary>
/// AES-GCM with a 256-bit key derived from the pass phrase (PBKDF2, SHA-256). The text is
/// base64 of nonce, tag and cipher bytes; a new random nonce makes each result different.
/// </summary>
public class StringEncryptionService : IStringEncryptionService
{
    private const int NonceSize = 12;
    private const int TagSize = 16;
    private const int Iterations = 10000;

    private readonly byte[] _key;

    public StringEncryptionService(IOptions<AbpStringEncryptionOptions> options)
    {
        _key = Rfc2898DeriveBytes.Pbkdf2(options.Value.DefaultPassPhrase, options.Value.DefaultSalt,
            Iterations, HashAlgorithmName.SHA256, 32);
    }

    public string Encrypt(string plainText)
    {
        if (plainText == null)
        {
            return null;
        }

        var plainBytes = Encoding.UTF8.GetBytes(plainText);
        var result = new byte[NonceSize + TagSize + plainBytes.Length];
        var nonce = result.AsSpan(0, NonceSize);
        RandomNumberGenerator.Fill(nonce);

        using var aes = new AesGcm(_key, TagSize);
        aes.Encrypt(nonce, plainBytes, result.AsSpan(NonceSize + TagSize), result.AsSpan(NonceSize, TagSize));
        return Convert.ToBase64String(result);
    }

    public string Decrypt(string cipherText)
    {
        if (cipherText == null)
        {
            return null;
        }

        // FormatException for text that is not base64, CryptographicException for any other
        // text this service did not make.
        var bytes = Convert.FromBase64String(cipherText);
        if (bytes.Length < NonceSize + TagSize)
        {
            throw new CryptographicException("The text is too short to have been encrypted.");
        }

        var plainBytes = new byte[bytes.Length - NonceSize - TagSize];
        using var aes = new AesGcm(_key, TagSize);
        aes.Decrypt(bytes.AsSpan(0, NonceSize), bytes.AsSpan(NonceSize + TagSize), bytes.AsSpan(NonceSize, TagSize),
            plainBytes);
        return Encoding.UTF8.GetString(plainBytes);
    }
}
