// Stand-in for the ABP package Volo.Abp.Settings, which is not served here: gives the setting definitions.
namespace Volo.Abp.Settings;

public interface ISettingDefinitionManager
{
    /// <summary>
    /// Throws <see cref="AbpException"/> when no provider defines <paramref name="name"/>.
    /// </summary>
    Task<SettingDefinition> GetAsync(string name);

    Task<SettingDefinition> GetOrNullAsync(string name);
}
