/*
 * Drives BookAppService and BookQuickAppService through a full CRUD cycle inside one tenant. The
 * cycle covers bulk creation from output and create DTOs, filtered and paged listing, lookup by
 * several ids, cloning, single and bulk deletes, bulk updates and rollback through
 * RunInTransactionAsync. The second test pins the rules for the tenant of written rows, soft
 * versus hard delete, and the default newest-first order by creation time.
 */
using Volo.Abp;
using Volo.Abp.Data;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace Oblalix.Web.Foundation.Tests;

public class OneAppServiceTests
{
    /// <summary>
    /// Builds an output DTO with unique id "u-" plus the name and a creation time that grows with
    /// the day argument, so the default order is predictable.
    /// </summary>
    private static BookDto Dto(string name, int price, bool active, int day) => new()
    {
        Id = Guid.NewGuid(), Name = name, Price = price, Active = active, UniqueId = "u-" + name,
        CreationTime = new DateTime(2024, 1, day),
    };

    [Fact]
    public async Task Crud_service_lists_gets_clones_deletes_and_writes_many()
    {
        using var app = TestApp.Create();
        var books = app.Get<BookAppService>();
        var quick = app.Get<BookQuickAppService>();
        var tenant = Guid.NewGuid();
        using var scope = app.Get<ICurrentTenant>().Change(tenant);

        BookDto[] seed = [Dto("A", 5, true, 1), Dto("B", 20, true, 2), Dto("C", 30, false, 3), Dto("D", 40, true, 4)];
        // Each bulk method returns the number of rows written: four from output DTOs, then two
        // from create DTOs.
        Assert.Equal(4, await books.CreateManyDataAsync(seed));
        Assert.Equal(2, await books.CreateManyItemAsync(
            [new BookCreateDto { Name = "E", Price = 50, Active = true }, new BookCreateDto { Name = "F", Price = 60 }]));

        // Active books above 10 are B, D and E; the second page of two by price descending is D, B.
        var page = await books.GetListAsync(new KeywordLookupInput(1, 2)
        {
            Predicate = " Price > 10 ", AndFilter = new() { ["Active"] = true }, Sorting = "Price desc",
        });
        // The constructor arguments act as skip and take: E, D, B sorted by price skip one and
        // take two, giving D, B. TotalCount counts all three matches, not only the page.
        Assert.Equal(3, page.TotalCount);
        Assert.Equal(["D", "B"], page.Items.Select(b => b.Name));

        // KeywordLookup's own Predicate applies too: B to F cost more than 10, the second page by name is D, E.
        var second = await quick.GetListAsync(new KeywordLookup { PageIndex = 2, PageSize = 2, Sorting = "Name", Predicate = " Price > 10 " });
        // KeywordLookup pages are 1-based, so page 2 of size 2 skips B and C.
        Assert.Equal(5, second.TotalCount);
        Assert.Equal(["D", "E"], second.Items.Select(b => b.Name));

        Assert.Equal(6, (await quick.GetListNopagedAsync()).Count);
        Assert.Equal("B", (await books.GetAsync(seed[1].Id)).Name);
        var byIds = await books.GetListByMultipleIdAsync([seed[0].Id, seed[2].Id, Guid.NewGuid()]);
        // An unknown id is silently dropped, and the names are sorted because lookup order isn't
        // asserted.
        Assert.Equal(["A", "C"], byIds.Select(b => b.Name).Order());

        // The clone gets a new id and a fresh unique id, but keeps the name, price and current
        // tenant.
        var clone = await books.CloneItemAsync(seed[0].Id);
        Assert.NotEqual(seed[0].Id, clone.Id);
        Assert.False(string.IsNullOrEmpty(clone.UniqueId));
        Assert.NotEqual("u-A", clone.UniqueId);
        Assert.Equal(("A", 5, tenant), (clone.Name, clone.Price, clone.TenantId));

        await books.DeleteAsync(seed[1].Id);
        // Even with the soft-delete filter off, B isn't found, so this priced book was removed for
        // good.
        using (app.Get<IDataFilter>().Disable<ISoftDelete>())
        {
            await Assert.ThrowsAsync<EntityNotFoundException>(() => books.GetAsync(seed[1].Id));
        }

        // The duplicate C and the unknown id add nothing, so C and D give 2; an empty list gives
        // 0.
        Assert.Equal(2, await books.DeleteManyAsync([seed[2].Id, seed[2].Id, seed[3].Id, Guid.NewGuid()]));
        Assert.Equal(0, await books.DeleteManyAsync([]));

        var rest = await books.GetListNopagedAsync();
        // The clone of A remains alongside A, E and F.
        Assert.Equal(["A", "A", "E", "F"], rest.Select(b => b.Name).Order());
        rest.ForEach(b => b.Price += 100);
        // Both bulk update methods return the number of rows updated, and every price is now over
        // 100.
        Assert.Equal(2, await books.UpdateManyOutputAsync(rest.Take(2)));
        Assert.Equal(2, await quick.UpdateManyListAsync(rest.Skip(2)));
        Assert.All(await books.GetListNopagedAsync(), b => Assert.True(b.Price > 100));

        // A successful action's writes stay; a failing action's inserts, updates and hard and soft deletes are undone.
        await books.RunInTransactionAsync(() => books.CreateManyItemAsync([new BookCreateDto { Name = "Kept" }]));
        // Snapshot taken after Kept was committed, so the rollback must return exactly to this
        // state.
        var before = (await books.GetListNopagedAsync()).Select(b => (b.Name, b.Price)).Order().ToList();
        var error = await Assert.ThrowsAsync<UserFriendlyException>(() => books.RunInTransactionAsync(async () =>
        {
            await books.CreateManyItemAsync([new BookCreateDto { Name = "Lost" }]);
            var all = await books.GetListNopagedAsync();
            // F (priced) is deleted for good, Kept (free) softly.
            Assert.Equal(2, await books.DeleteManyAsync(all.Where(b => b.Name is "F" or "Kept").Select(b => b.Id)));
            var rest = all.Where(b => b.Name is "A" or "E").ToList();
            rest.ForEach(b => b.Price = 0);
            await books.UpdateManyOutputAsync(rest);
            // Inside the action, the changes are visible before the throw: two A books and E at
            // price 0, plus Lost at its default price of 0.
            Assert.Equal(["A", "A", "E", "Lost"], (await books.GetListNopagedAsync()).Where(b => b.Price == 0).Select(b => b.Name).Order());
            throw new InvalidOperationException("boom");
        }));
        // The thrown exception reaches the caller as a UserFriendlyException with this code and
        // the inner message text.
        Assert.Equal("50520008", error.Code);
        Assert.Contains("boom", error.Message);
        // After the rollback, F and Kept are back, the prices are restored and Lost is gone.
        Assert.Equal(before, (await books.GetListNopagedAsync()).Select(b => (b.Name, b.Price)).Order());
        Assert.Contains("Kept", before.Select(b => b.Name));
    }

    [Fact]
    public async Task Crud_rules_tenant_of_written_rows_soft_delete_and_creation_time_default_order()
    {
        using var app = TestApp.Create();
        var books = app.Get<BookAppService>();
        var tenants = app.Get<ICurrentTenant>();
        BookDto old = Dto("Old", 0, true, 1), mid = Dto("Mid", 10, true, 2), young = Dto("New", 10, true, 3);

        using (tenants.Change(Guid.NewGuid()))
        {
            // Rows are inserted out of creation-time order, so the listing order below comes from
            // CreationTime.
            await books.CreateManyDataAsync([old, young, mid]);

            // An output DTO without a tenant, updated inside a tenant, stays in that tenant.
            var edited = await books.GetAsync(mid.Id);
            edited.TenantId = null;
            // The null TenantId in the DTO doesn't move the row out of the current tenant;
            // otherwise Mid would vanish from the listing.
            await books.UpdateManyOutputAsync([edited]);

            // Without Sorting, the list runs newest creation time first.
            Assert.Equal(["New", "Mid", "Old"], (await books.GetListAsync(new KeywordLookupInput())).Items.Select(b => b.Name));

            // Old has price 0, so it is soft-deleted: hidden from listing but found with IsDeleted
            // set once the filter is off.
            await books.DeleteAsync(old.Id);
            Assert.Equal(["Mid", "New"], (await books.GetListNopagedAsync()).Select(b => b.Name).Order());
            using (app.Get<IDataFilter>().Disable<ISoftDelete>())
            {
                Assert.True((await books.GetAsync(old.Id)).IsDeleted);
            }
        }

        using (tenants.Change(Guid.NewGuid()))
        {
            // A new tenant sees none of the first tenant's rows, and its own creations are the
            // only ones it lists.
            var empty = await books.GetListAsync(new KeywordLookupInput { Sorting = "Name" });
            Assert.Equal(0, empty.TotalCount);
            Assert.Empty(empty.Items);
            await books.CreateManyItemAsync([new BookCreateDto { Name = "Other" }]);
            Assert.Equal("Other", Assert.Single(await books.GetListNopagedAsync()).Name);
        }
    }
}
