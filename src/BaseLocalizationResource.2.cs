using Volo.Abp.Localization;

namespace Oblalix.Web.Foundation
{
    /// <summary>
    /// The name "Base" is the key this resource is registered and looked up under.
    /// </summary>
    [LocalizationResourceName("Base")]
    public class BaseLocalizationResource
    {
    }
}
