/*
 * Runs an IQueryable as a single page. It counts the matching rows, applies either a dynamic sort
 * string or a fallback order, skips and takes the requested window, then materialises the result
 * through the ABP async executer. The predicate variant first applies a dynamic where string from
 * the keyword input and then delegates, so the count and the page share the same filter. Errors
 * from queries that cannot be translated are rethrown with guidance about DTO properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Linq;

namespace Oblalix.Web.Foundation;

public static class PagedResultExtensions
{
    /// <summary>
    /// 执行查询并返回分页结果。
    /// 先获取总数量，再判断是否需要执行查询
    /// </summary>
    public static async Task<PagedResultDto<T>> ApplyPagedResultAsync<T>(
        this IAsyncQueryableExecuter asyncExecuter,
        IQueryable<T> query,
        IPagedResultRequest input,
        Expression<Func<T, object>> defaultOrder,
        bool defaultOrderDescending = true)
    {
        // Counted before sorting and paging so TotalCount reflects every matching row, not just
        // the current page.
        int totalCount = await asyncExecuter.CountAsync(query);
        if (totalCount <= 0)
        {
            // When there is nothing to return, the ordered and paged query is never executed.
            return new PagedResultDto<T>(0, new List<T>());
        }
        // 动态排序
        if (input is ISortedResultRequest sortedInput && !sortedInput.Sorting.IsNullOrWhiteSpace())
        {
            Console.WriteLine("EF Core 排序表达式: " + sortedInput.Sorting);
            // The caller's string is parsed by System.Linq.Dynamic.Core, for example "CreationTime
            // desc", and takes precedence over defaultOrder.
            query = query.OrderBy(sortedInput.Sorting);
        }
        else if (defaultOrder != null)
        {
            // With no sorting string and a null defaultOrder, the page is taken without any
            // ordering.
            query = defaultOrderDescending
                ? query.OrderByDescending(defaultOrder)
                : query.OrderBy(defaultOrder);
        }
        // 分页
        query = query
                .Skip(input.SkipCount)
                .Take(input.MaxResultCount);
        // debug 方便调试sql
        Console.WriteLine("EF Core 查询表达式: " + query.ToQueryString());
        List<T> list;
        try
        {
            // Only translation failures are wrapped; the original exception stays as
            // InnerException.
            list = await asyncExecuter.ToListAsync(query);
        }
        catch (InvalidOperationException ex) when (ex.Message.Contains("could not be translated"))
        {
            throw new InvalidOperationException(
                $"EF Core 无法翻译查询表达式。\n" +
                $"类型 '{typeof(T).Name}' 中可能包含实体上没有的属性（如 Summary、Keyword、ExtraField1 等），\n" +
                $"或者在 Select 投影中遗漏了某些属性未赋值，导致 EF Core 合并表达式时产生歧义。\n" +
                $"请检查该类型的属性：\n" +
                $"  1. 所有属性是否在实体中都存在对应字段？不存在则删除该属性\n" +
                $"  2. 若实体中有对应字段，是否在 Select 中正确赋值？\n\n" +
                $"原始错误: {ex.Message}",
                ex);
        }

        return new PagedResultDto<T>(totalCount, list);

    }
        /// <summary>
        /// 执行查询并返回分页结果。 带输入类型的查询：常用于搜索查询页面中带查询条件的分页请求。
        /// </summary>
    public static Task<PagedResultDto<T>> ApplyPredicatePagedResultAsync<T, TInput>(
        this IAsyncQueryableExecuter asyncExecuter,
        IQueryable<T> query,
        TInput input,
        Expression<Func<T, object>> defaultOrder,
        bool defaultOrderDescending = true)
        where TInput : IPagedResultRequest, IKeywordLookupInput
    {


        // 动态 where
        if (!input.Predicate.IsNullOrWhiteSpace())
        {
            // Applied before delegating, so both the count and the page see this filter.
            query = query.Where(input.Predicate.Trim());
        }
        return asyncExecuter.ApplyPagedResultAsync(query, input, defaultOrder, defaultOrderDescending);

    }
}
