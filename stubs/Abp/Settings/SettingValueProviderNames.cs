// Stand-in for the ABP package Volo.Abp.Settings, which is not served here: the names of the setting value providers.
namespace Volo.Abp.Settings;

/// <summary>The definition's own default value.</summary>
public static class DefaultValueSettingValueProvider
{
    public const string ProviderName = "D";
}

/// <summary>The application's configuration.</summary>
public static class ConfigurationSettingValueProvider
{
    public const string ProviderName = "C";
}

/// <summary>A value stored for the whole application.</summary>
public static class GlobalSettingValueProvider
{
    public const string ProviderName = "G";
}

/// <summary>A value stored for the current tenant.</summary>
public static class TenantSettingValueProvider
{
    public const string ProviderName = "T";
}
