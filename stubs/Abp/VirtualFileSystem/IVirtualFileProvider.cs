// Stand-in for the ABP package Volo.Abp.VirtualFileSystem, which is not served here: the provider of the virtual files.
using Microsoft.Extensions.FileProviders;

namespace Volo.Abp.VirtualFileSystem;

public interface IVirtualFileProvider : IFileProvider
{
}
