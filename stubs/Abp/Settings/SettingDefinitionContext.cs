// Stand-in for the ABP package Volo.Abp.Settings, which is not served here: collects the definitions by name.
namespace Volo.Abp.Settings;

/// <summary>
/// A definition added under a name already taken replaces the earlier one.
/// </summary>
public class SettingDefinitionContext : ISettingDefinitionContext
{
    public Dictionary<string, SettingDefinition> Settings { get; } = new();

    public void Add(params SettingDefinition[] definitions)
    {
        foreach (var definition in definitions)
        {
            Settings[definition.Name] = definition;
        }
    }
}
