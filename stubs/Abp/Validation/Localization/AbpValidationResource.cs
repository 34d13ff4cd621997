// Stand-in for the ABP package Volo.Abp.Validation, which is not served here: the marker of the validation texts.
namespace Volo.Abp.Validation.Localization;

[Volo.Abp.Localization.LocalizationResourceName("AbpValidation")]
public class AbpValidationResource
{
}
