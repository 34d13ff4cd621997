// Stand-in for the ABP package Volo.Abp.Localization, which is not served here: the map from error code namespaces to resources.
namespace Volo.Abp.Localization.ExceptionHandling;

public class AbpExceptionLocalizationOptions
{
    /// <summary>
    /// Error code namespace (the part before ':') to the resource type of its messages.
    /// </summary>
    public Dictionary<string, Type> ErrorCodeNamespaceMappings { get; } = new();

    public void MapCodeNamespace(string errorCodeNamespace, Type type)
    {
        ErrorCodeNamespaceMappings[errorCodeNamespace] = type;
    }
}
