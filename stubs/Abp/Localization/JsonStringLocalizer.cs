// Stand-in for the ABP package Volo.Abp.Localization, which is not served here: the localizer over a resource's JSON texts.
using System.Globalization;
using Microsoft.Extensions.Localization;

namespace Volo.Abp.Localization;

/// <summary>
/// Looks a key up in the current UI culture, then in its parent cultures, then in the resource's
/// default culture. A key found nowhere comes back as itself with ResourceNotFound set.
/// </summary>
public class JsonStringLocalizer : IStringLocalizer
{
    private readonly LocalizationResource _resource;
    private readonly Dictionary<string, Dictionary<string, string>> _cultures;

    public JsonStringLocalizer(LocalizationResource resource, Dictionary<string, Dictionary<string, string>> cultures)
    {
        _resource = resource;
        _cultures = cultures;
    }

    public LocalizedString this[string name]
    {
        get
        {
            var value = FindText(name);
            return new LocalizedString(name, value ?? name, value == null, _resource.ResourceName);
        }
    }

    public LocalizedString this[string name, params object[] arguments]
    {
        get
        {
            var value = FindText(name);
            var format = value ?? name;
            return new LocalizedString(name, string.Format(CultureInfo.CurrentCulture, format, arguments),
                value == null, _resource.ResourceName);
        }
    }

    /// <summary>
    /// The texts of the current UI culture; with <paramref name="includeParentCultures"/>, also those
    /// only its parents or the default culture have.
    /// </summary>
    public IEnumerable<LocalizedString> GetAllStrings(bool includeParentCultures)
    {
        var cultureNames = GetCultureNames();
        if (!includeParentCultures)
        {
            cultureNames = cultureNames.Take(1).ToList();
        }

        var all = new Dictionary<string, string>();
        foreach (var cultureName in cultureNames)
        {
            if (_cultures.TryGetValue(cultureName, out var texts))
            {
                foreach (var text in texts)
                {
                    all.TryAdd(text.Key, text.Value);
                }
            }
        }

        return all.Select(x => new LocalizedString(x.Key, x.Value, false, _resource.ResourceName)).ToList();
    }

    private string FindText(string name)
    {
        foreach (var cultureName in GetCultureNames())
        {
            if (_cultures.TryGetValue(cultureName, out var texts) && texts.TryGetValue(name, out var value))
            {
                return value;
            }
        }

        return null;
    }

    /// <summary>
    /// The current UI culture, its parents, then the default culture (e.g. zh-CN, zh-Hans, zh, en).
    /// </summary>
    private List<string> GetCultureNames()
    {
        var names = new List<string>();
        for (var culture = CultureInfo.CurrentUICulture; !string.IsNullOrEmpty(culture.Name); culture = culture.Parent)
        {
            names.Add(culture.Name);
        }

        if (!string.IsNullOrEmpty(_resource.DefaultCultureName))
        {
            names.Add(_resource.DefaultCultureName);
        }

        return names;
    }
}
