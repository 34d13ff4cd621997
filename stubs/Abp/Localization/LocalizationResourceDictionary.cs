// Stand-in for the ABP package Volo.Abp.Localization, which is not served here: the resources, keyed by their marker type.
namespace Volo.Abp.Localization;

public class LocalizationResourceDictionary : Dictionary<Type, LocalizationResource>
{
    /// <summary>
    /// Adds the resource marked by <typeparamref name="TResource"/> and returns it.
    /// </summary>
    public LocalizationResource Add<TResource>(string defaultCultureName = null)
    {
        var resource = new LocalizationResource(typeof(TResource), defaultCultureName);
        Add(typeof(TResource), resource);
        return resource;
    }
}
