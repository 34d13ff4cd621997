// Stand-in for the ABP package Volo.Abp.Ddd.Domain, which is not served here: key and property helpers shared by the repository and the CRUD services.
using System.Reflection;

namespace Volo.Abp.Domain.Entities;

/// <summary>
/// Sets properties (Id, TenantId, IsDeleted) through their setters, public or not.
/// </summary>
internal static class EntityKeys
{
    /// <summary>
    /// Gives the entity a new Guid when its key is a Guid and still empty.
    /// </summary>
    public static void TrySetNewGuidId<TKey>(IEntity<TKey> entity)
    {
        if (typeof(TKey) == typeof(Guid) && Equals(entity.Id, Guid.Empty))
        {
            TrySetProperty(entity, "Id", Guid.NewGuid());
        }
    }

    /// <summary>
    /// Sets the named property when it exists and has a setter; returns whether it was set.
    /// </summary>
    public static bool TrySetProperty(object target, string name, object value)
    {
        var property = FindProperty(target.GetType(), name);
        var setter = property?.GetSetMethod(true);
        if (setter == null)
        {
            return false;
        }

        setter.Invoke(target, [value]);
        return true;
    }

    private static PropertyInfo FindProperty(Type type, string name)
    {
        // Walks down from the most derived type, so a re-declared property does not make the lookup ambiguous.
        for (var current = type; current != null; current = current.BaseType)
        {
            var property = current.GetProperty(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            if (property != null && property.GetSetMethod(true) != null)
            {
                return property;
            }
        }

        return null;
    }
}
