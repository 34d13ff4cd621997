// Stand-in for the ABP package Volo.Abp.VirtualFileSystem, which is not served here: the file sets made of embedded resources.
using System.Reflection;

namespace Volo.Abp.VirtualFileSystem;

/// <summary>
/// The embedded resources of an assembly whose names start with a base namespace.
/// </summary>
public class EmbeddedVirtualFileSet
{
    public EmbeddedVirtualFileSet(Assembly assembly, string baseNamespace)
    {
        Assembly = assembly;
        BaseNamespace = baseNamespace;
    }

    public Assembly Assembly { get; }

    public string BaseNamespace { get; }
}

/// <summary>
/// File sets in the order added; a later set wins where two serve the same path.
/// </summary>
public class VirtualFileSetList : List<EmbeddedVirtualFileSet>
{
    /// <summary>
    /// Adds the embedded resources of <typeparamref name="T"/>'s assembly under
    /// <paramref name="baseNamespace"/>, so "Ns.Localization.Base.en.json" is served at
    /// "/Localization/Base/en.json".
    /// </summary>
    public void AddEmbedded<T>(string baseNamespace)
    {
        Add(new EmbeddedVirtualFileSet(typeof(T).Assembly, baseNamespace));
    }
}
