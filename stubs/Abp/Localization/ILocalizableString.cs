// Stand-in for the ABP package Volo.Abp.Localization.Abstractions, which is not served here: a text localized when shown.
using Microsoft.Extensions.Localization;

namespace Volo.Abp.Localization;

public interface ILocalizableString
{
    LocalizedString Localize(IStringLocalizerFactory stringLocalizerFactory);
}
