// Stand-in for the ABP package Volo.Abp.Settings, which is not served here: a setting, its default and who may supply its value.
using Volo.Abp.Localization;

namespace Volo.Abp.Settings;

public class SettingDefinition
{
    public SettingDefinition(
        string name,
        string defaultValue = null,
        ILocalizableString displayName = null,
        ILocalizableString description = null,
        bool isVisibleToClients = false,
        bool isInherited = true)
    {
        Name = name ?? throw new ArgumentNullException(nameof(name));
        DefaultValue = defaultValue;
        DisplayName = displayName;
        Description = description;
        IsVisibleToClients = isVisibleToClients;
        IsInherited = isInherited;
    }

    public string Name { get; }

    public string DefaultValue { get; set; }

    public ILocalizableString DisplayName { get; set; }

    public ILocalizableString Description { get; set; }

    public bool IsVisibleToClients { get; set; }

    /// <summary>
    /// Whether a value set at a wider level (e.g. global) applies when a narrower one (e.g. tenant) has none.
    /// </summary>
    public bool IsInherited { get; set; }

    /// <summary>
    /// The names of the value providers allowed to supply the value; empty means all.
    /// </summary>
    public List<string> Providers { get; } = new();

    public SettingDefinition WithProviders(params string[] providers)
    {
        foreach (var provider in providers.Where(x => !Providers.Contains(x)))
        {
            Providers.Add(provider);
        }

        return this;
    }
}
