/*
 * Empty class whose only role is identifying the localization resource named "Base".
 */
using Volo.Abp.Localization;

namespace Oblalix.Web.Foundation.Localization;

[LocalizationResourceName("Base")]
public class BaseLocalizationResource
{

}
