// Stand-in for the ABP package Volo.Abp.Localization, which is not served here: the options that list the resources.
namespace Volo.Abp.Localization;

public class AbpLocalizationOptions
{
    public LocalizationResourceDictionary Resources { get; } = new();

    /// <summary>
    /// The resource a caller falls back to when it names none.
    /// </summary>
    public Type DefaultResourceType { get; set; }
}
