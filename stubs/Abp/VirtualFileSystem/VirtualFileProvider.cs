// Stand-in for the ABP package Volo.Abp.VirtualFileSystem, which is not served here: serves the embedded files of the file sets.
using System.Collections;
using System.Reflection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.FileProviders.Embedded;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Primitives;

namespace Volo.Abp.VirtualFileSystem;

/// <summary>
/// Maps each embedded resource of the configured file sets to a virtual path. The last two
/// dot-separated parts of a resource name form the file name; the parts before are folders.
/// </summary>
public class VirtualFileProvider : IVirtualFileProvider
{
    private readonly Lazy<Dictionary<string, IFileInfo>> _files;

    public VirtualFileProvider(IOptions<AbpVirtualFileSystemOptions> options)
    {
        _files = new Lazy<Dictionary<string, IFileInfo>>(() => BuildFiles(options.Value), true);
    }

    public IFileInfo GetFileInfo(string subpath)
    {
        return _files.Value.TryGetValue(NormalizePath(subpath), out var file)
            ? file
            : new NotFoundFileInfo(subpath);
    }

    /// <summary>
    /// Lists the files directly in the folder; subfolders are not listed.
    /// </summary>
    public IDirectoryContents GetDirectoryContents(string subpath)
    {
        var folder = NormalizePath(subpath).TrimEnd('/') + "/";
        var files = _files.Value
            .Where(x => x.Key.StartsWith(folder, StringComparison.Ordinal)
                        && x.Key.IndexOf('/', folder.Length) < 0)
            .Select(x => x.Value)
            .ToList();

        return files.Count == 0 ? NotFoundDirectoryContents.Singleton : new FileList(files);
    }

    public IChangeToken Watch(string filter)
    {
        // No change is ever signalled in this stub, whereas ABP's provider passes a watch on to
        // its underlying file providers, and those can report changes to files that are not
        // embedded.
        return NullChangeToken.Singleton;
    }

    private static Dictionary<string, IFileInfo> BuildFiles(AbpVirtualFileSystemOptions options)
    {
        var files = new Dictionary<string, IFileInfo>(StringComparer.Ordinal);
        foreach (var fileSet in options.FileSets)
        {
            var prefix = string.IsNullOrEmpty(fileSet.BaseNamespace) ? "" : fileSet.BaseNamespace + ".";
            var lastModified = GetLastModified(fileSet.Assembly);
            foreach (var resourceName in fileSet.Assembly.GetManifestResourceNames())
            {
                if (!resourceName.StartsWith(prefix, StringComparison.Ordinal))
                {
                    continue;
                }

                var parts = resourceName.Substring(prefix.Length).Split('.');
                var fileName = parts.Length < 2 ? parts[0] : parts[^2] + "." + parts[^1];
                var folders = parts.Take(Math.Max(0, parts.Length - 2));
                var path = "/" + string.Join("/", folders.Append(fileName));
                files[path] = new EmbeddedResourceFileInfo(fileSet.Assembly, resourceName, fileName, lastModified);
            }
        }

        return files;
    }

    private static DateTimeOffset GetLastModified(Assembly assembly)
    {
        return string.IsNullOrEmpty(assembly.Location)
            ? DateTimeOffset.UtcNow
            : File.GetLastWriteTimeUtc(assembly.Location);
    }

    private static string NormalizePath(string path)
    {
        path = (path ?? "").Replace('\\', '/');
        return path.StartsWith('/') ? path : "/" + path;
    }

    private sealed class FileList : IDirectoryContents
    {
        private readonly List<IFileInfo> _files;

        public FileList(List<IFileInfo> files)
        {
            _files = files;
        }

        public bool Exists => true;

        public IEnumerator<IFileInfo> GetEnumerator()
        {
            return _files.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
