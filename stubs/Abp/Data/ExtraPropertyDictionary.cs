// Stand-in for the ABP package Volo.Abp.Data, which is not served here: the bag of extra properties of an entity.
namespace Volo.Abp.Data;

/// <summary>
/// Extra properties of an object, by name.
/// </summary>
public class ExtraPropertyDictionary : Dictionary<string, object>
{
}
