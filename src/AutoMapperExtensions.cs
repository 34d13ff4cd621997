/*
 * Extension methods for AutoMapper mapping expressions that mark destination members as ignored,
 * by name through reflection. Each method configures the expression it receives and returns that
 * same expression, so calls can be chained. IgnoreIdAndTenantId combines the Id and TenantId
 * helpers.
 */
using System.Reflection;
using System.Linq;
using AutoMapper;

namespace Oblalix.Web.Foundation
{
    public static class AutoMapperExtensions
    {
        /// <summary>
        /// 自动忽略所有 Destination 存在但 Source 不存在的属性
        /// </summary>
        public static IMappingExpression<TSource, TDestination> IgnoreAllPropertiesDestinationWithout<TSource, TDestination>(
            this IMappingExpression<TSource, TDestination> expression)
        {
            // Compares public property names with ordinal, case-sensitive matching. For source
            // {Id, Name} and destination {Id, Name, CreatedAt}, only CreatedAt is ignored.
            var sourceProperties = typeof(TSource).GetProperties().Select(p => p.Name);
            var destProperties = typeof(TDestination).GetProperties().Select(p => p.Name);
            var propertiesToIgnore = destProperties.Except(sourceProperties);
            
            foreach (var property in propertiesToIgnore)
            {
                // Ignored members get no value from this mapping, so they keep whatever the
                // destination object already holds or its default.
                expression.ForMember(property, opt => opt.Ignore());
            }

            return expression;
        }

        /// <summary>
        /// 自动忽略 ConcurrencyStamp
        /// </summary>
        public static IMappingExpression<TSource, TDestination> IgnoreConcurrencyStamp<TSource, TDestination>(
            this IMappingExpression<TSource, TDestination> expression)
        {
            // The name match is case-sensitive, so a destination property named "concurrencyStamp"
            // is left mapped; when the property is absent, the expression is returned unchanged.
            if (typeof(TDestination).GetProperty("ConcurrencyStamp") != null)
            {
                expression.ForMember("ConcurrencyStamp", opt => opt.Ignore());
            }

            return expression;
        }

        /// <summary>
        /// 自动忽略 Id
        /// </summary>
        public static IMappingExpression<TSource, TDestination> IgnoreId<TSource, TDestination>(
            this IMappingExpression<TSource, TDestination> expression)
        {
            if (typeof(TDestination).GetProperty("Id") != null)
            {
                expression.ForMember("Id", opt => opt.Ignore());
            }

            return expression;
        }

        /// <summary>
        /// 自动忽略 TenantId
        /// </summary>
        public static IMappingExpression<TSource, TDestination> IgnoreTenantId<TSource, TDestination>(
            this IMappingExpression<TSource, TDestination> expression)
        {
            if (typeof(TDestination).GetProperty("TenantId") != null)
            {
                expression.ForMember("TenantId", opt => opt.Ignore());
            }

            return expression;
        }

        /// <summary>
        /// 自动忽略 Id 和 TenantId
        /// </summary>
        public static IMappingExpression<TSource, TDestination> IgnoreIdAndTenantId<TSource, TDestination>(
            this IMappingExpression<TSource, TDestination> expression)
        {
            // Both helpers configure this same expression object, so their return values need no
            // chaining.
            expression.IgnoreId();
            expression.IgnoreTenantId();

            return expression;
        }
    }
}
