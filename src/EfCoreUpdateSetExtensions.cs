/*
 * Sets an entity's ConcurrencyStamp property to a new GUID through a dynamically typed setter
 * builder.
 */
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq.Expressions;

public static class EfCoreUpdateSetExtensions
{
    public static object SetConcurrencyStamp<TEntity>(dynamic setters)
        where TEntity : class
    {
        // Format N gives 32 hex digits without hyphens.
        return setters.SetProperty(
            (Expression<Func<TEntity, string>>)(x => EF.Property<string>(x,"ConcurrencyStamp" )),
            Guid.NewGuid().ToString("N"));
    }
}
