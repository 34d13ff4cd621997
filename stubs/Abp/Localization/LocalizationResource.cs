// Stand-in for the ABP package Volo.Abp.Localization, which is not served here: a resource and the virtual folders of its JSON files.
namespace Volo.Abp.Localization;

public class LocalizationResource
{
    public LocalizationResource(Type resourceType, string defaultCultureName = null)
    {
        ResourceType = resourceType;
        ResourceName = LocalizationResourceNameAttribute.GetName(resourceType);
        DefaultCultureName = defaultCultureName;
    }

    public Type ResourceType { get; }

    public string ResourceName { get; }

    /// <summary>
    /// The culture whose texts are used when the current UI culture has none.
    /// </summary>
    public string DefaultCultureName { get; }

    public List<string> VirtualJsonPaths { get; } = new();

    /// <summary>
    /// Reads the resource's texts from every JSON file in the virtual folder.
    /// </summary>
    public LocalizationResource AddVirtualJson(string virtualPath)
    {
        VirtualJsonPaths.Add(virtualPath);
        return this;
    }
}
