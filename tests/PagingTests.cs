/*
 * Tests the paging extensions on IAsyncQueryableExecuter over an in-memory shelf of five books. It
 * also checks how KeywordLookup turns a 1-based page index and a page size into SkipCount and
 * MaxResultCount, and how the inputs render as cache-key strings.
 */
using Volo.Abp.Application.Dtos;
using Volo.Abp.Linq;

namespace Oblalix.Web.Foundation.Tests;

public class PagingTests
{
    /// <summary>
    /// The rows are materialized into a list before AsQueryable, so the executer runs plain LINQ to
    /// objects.
    /// </summary>
    private static IQueryable<Book> Books(params (string Name, int Price)[] rows) =>
        rows.Select(r => new Book(Guid.NewGuid()) { Name = r.Name, Price = r.Price }).ToList().AsQueryable();

    private static readonly IQueryable<Book> Shelf = Books(("b", 30), ("d", 10), ("a", 40), ("c", 20), ("e", 5));

    [Fact]
    public async Task Paged_result_filters_sorts_by_the_input_and_pages()
    {
        using var app = TestApp.Create();
        var executer = app.Get<IAsyncQueryableExecuter>();

        // Price > 8 leaves a, b, c, d; sorted by name the second page of two is c, d.
        var page = await executer.ApplyPredicatePagedResultAsync(Shelf,
            new KeywordLookupInput(2, 2) { Predicate = " Price > 8 ", Sorting = "Name" }, b => b.Price);

        Assert.Equal(4, page.TotalCount);
        Assert.Equal(["c", "d"], page.Items.Select(b => b.Name));
    }

    [Fact]
    public async Task Paged_result_default_order_both_ways_and_zero_count()
    {
        using var app = TestApp.Create();
        var executer = app.Get<IAsyncQueryableExecuter>();
        // A blank Sorting counts as none, so the default key decides the order.
        var firstThree = new PagedAndSortedResultRequestDto { MaxResultCount = 3, Sorting = " " };

        var descending = await executer.ApplyPagedResultAsync(Shelf, firstThree, b => b.Price);
        Assert.Equal(5, descending.TotalCount);
        // The default is descending by price: a 40, b 30, c 20.
        Assert.Equal(["a", "b", "c"], descending.Items.Select(b => b.Name));

        var ascending = await executer.ApplyPagedResultAsync(Shelf, firstThree, b => b.Price, defaultOrderDescending: false);
        // Ascending gives e 5, d 10, c 20.
        Assert.Equal(["e", "d", "c"], ascending.Items.Select(b => b.Name));

        var none = await executer.ApplyPredicatePagedResultAsync(Shelf, new KeywordLookupInput { Predicate = "Price > 100" }, b => b.Price);
        Assert.Equal(0, none.TotalCount);
        Assert.Empty(none.Items);
    }

    [Fact]
    public void Page_index_and_size_become_skip_and_max_and_inputs_give_cache_keys()
    {
        var lookup = new KeywordLookup { PageIndex = 3, PageSize = 20, Predicate = "a", Sorting = "Name" };
        // Page 3 of size 20 skips (3 - 1) × 20 = 40.
        Assert.Equal((40, 20), (lookup.SkipCount, lookup.MaxResultCount));
        // The key joins the predicate, skip, max and sorting with underscores; the input type also
        // puts Filter after the predicate.
        Assert.Equal("_a_40_20_Name", lookup.ToString());

        // SetPage(2, 5) skips (2 - 1) × 5 = 5.
        lookup.SetPage(2, 5);
        Assert.Equal((5, 5), (lookup.SkipCount, lookup.MaxResultCount));

        var input = new KeywordLookupInput(0, 10) { Predicate = "a", Filter = "b", Sorting = "Name" };
        Assert.Equal("_a_b_0_10_Name", input.ToString());
    }

    [Fact]
    public void Keyword_lookup_paging_rules_defaults_order_non_positive_values_and_overflow_cap()
    {
        var fresh = new KeywordLookup();
        // With nothing set, the page size defaults to 10 and the skip to 0.
        Assert.Equal((0, 10), (fresh.SkipCount, fresh.MaxResultCount));

        // Size before index gives the same result as index before size.
        var sizeFirst = new KeywordLookup { PageSize = 20, PageIndex = 3 };
        Assert.Equal((40, 20), (sizeFirst.SkipCount, sizeFirst.MaxResultCount));

        foreach (int? bad in new int?[] { null, 0, -3 })
        {
            var lookup = new KeywordLookup { PageIndex = 3, PageSize = 20 };
            lookup.PageSize = bad;
            // A null or non-positive size is ignored, keeping 20 and skip 40. A bad index then
            // resets to page 1, giving skip 0 with the size kept.
            Assert.Equal((40, 20), (lookup.SkipCount, lookup.MaxResultCount));
            lookup.PageIndex = bad;
            Assert.Equal((0, 20), (lookup.SkipCount, lookup.MaxResultCount));
        }

        var far = new KeywordLookup { PageSize = int.MaxValue, PageIndex = int.MaxValue };
        // (int.MaxValue - 1) × int.MaxValue overflows an int, so the skip is capped at
        // int.MaxValue instead of wrapping.
        Assert.Equal((int.MaxValue, int.MaxValue), (far.SkipCount, far.MaxResultCount));
    }
}
