// Stand-in for the ABP package Volo.Abp.Localization.Abstractions, which is not served here: the name of a resource.
using System.Reflection;

namespace Volo.Abp.Localization;

[AttributeUsage(AttributeTargets.Class)]
public class LocalizationResourceNameAttribute : Attribute
{
    public LocalizationResourceNameAttribute(string name)
    {
        Name = name;
    }

    public string Name { get; }

    /// <summary>
    /// The name given by the attribute, or the type's full name when it has none.
    /// </summary>
    public static string GetName(Type resourceType)
    {
        return resourceType.GetCustomAttribute<LocalizationResourceNameAttribute>()?.Name ?? resourceType.FullName;
    }
}
