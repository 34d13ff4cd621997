using Volo.Abp.Localization;

namespace Oblalix.Web.Foundation
{
    /// <summary>
    /// 异常消息本地化资源Key
    /// </summary>
    [LocalizationResourceName("Base")]
    public class BaseLocalizationResource
    {
    }
}
