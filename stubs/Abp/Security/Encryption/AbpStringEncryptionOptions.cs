// Stand-in for the ABP package Volo.Abp.Security, which is not served here: the pass phrase and salt of the encryption.
using System.Text;

namespace Volo.Abp.Security.Encryption;

public class AbpStringEncryptionOptions
{
    /// <summary>
    /// Set a secret of your own; the default is known to anyone who has this code.
    /// </summary>
    public string DefaultPassPhrase { get; set; } = "stand-in default pass phrase";

    public byte[] DefaultSalt { get; set; } = Encoding.ASCII.GetBytes("stand-in salt");
}
