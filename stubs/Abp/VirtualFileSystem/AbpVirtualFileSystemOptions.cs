// Stand-in for the ABP package Volo.Abp.VirtualFileSystem, which is not served here: the options that list the file sets.
namespace Volo.Abp.VirtualFileSystem;

public class AbpVirtualFileSystemOptions
{
    public VirtualFileSetList FileSets { get; } = new();
}
