/*
 * Covers BookPureAppService, which creates rows in batches, returns a detail wrapper and deletes
 * rows for good. AllRowsAsync reads the repository with the soft-delete and tenant filters both
 * off, so the tests see every tenant's rows and can prove that a deleted row is really gone.
 */
using Volo.Abp;
using Volo.Abp.Data;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.MultiTenancy;

namespace Oblalix.Web.Foundation.Tests;

public class PureAppServiceTests
{
    private static BookDto Dto(string name, int price = 0) => new() { Id = Guid.NewGuid(), Name = name, Price = price };

    private static async Task<List<Book>> AllRowsAsync(IAbpApplicationWithInternalServiceProvider app)
    {
        var filter = app.Get<IDataFilter>();
        // Both filters must be off; otherwise a soft-deleted row or another tenant's row would be
        // hidden and look removed.
        using (filter.Disable<ISoftDelete>())
        using (filter.Disable<IMultiTenant>())
        {
            return (await app.Get<IRepository<Book, Guid>>().GetQueryableAsync()).ToList();
        }
    }

    [Fact]
    public async Task Pure_service_creates_in_batches_reads_detail_and_deletes_for_good()
    {
        using var app = TestApp.Create();
        var books = app.Get<BookPureAppService>();
        var tenants = app.Get<ICurrentTenant>();

        // 250 items take three batches of CreateManyBatchSize (100), the last one partial.
        var many = Enumerable.Range(0, 250).Select(i => Dto($"B{i}")).ToList();
        Assert.Equal(250, await books.CreateManyItemAsync(many));
        // 250 distinct names show that every item was written exactly once across the batches.
        Assert.Equal(250, (await AllRowsAsync(app)).Select(b => b.Name).Distinct().Count());

        // A missing id doesn't throw: the wrapper reports HasResult false with a null Result.
        var detail = await books.GetDetailAsync(many[0].Id);
        Assert.True(detail.HasResult);
        Assert.Equal("B0", detail.Result.Name);
        var missing = await books.GetDetailAsync(Guid.NewGuid());
        Assert.False(missing.HasResult);
        Assert.Null(missing.Result);

        Assert.True(await books.HardDeleteAsync(many[0].Id));
        // The row is absent even with the soft-delete filter off.
        Assert.DoesNotContain(await AllRowsAsync(app), b => b.Id == many[0].Id);

        BookDto first = Dto("T1"), second = Dto("T2");
        using (tenants.Change(Guid.NewGuid()))
        {
            await books.CreateManyItemAsync([first]);
        }

        using (tenants.Change(Guid.NewGuid()))
        {
            await books.CreateManyItemAsync([second]);
        }

        // Called outside any tenant, the bulk delete reaches T1 and T2 in two different tenants
        // plus host row B1. That gives 3, and 250 - 1 - 1 = 248 rows remain.
        Assert.Equal(3, await books.HardDeleteManyAsync([first.Id, second.Id, many[1].Id]));
        var left = await AllRowsAsync(app);
        Assert.Equal(248, left.Count);
        Assert.DoesNotContain(left, b => b.Name is "T1" or "T2" or "B1");
    }

    [Fact]
    public async Task Pure_rules_tenant_limited_hard_delete_many_missing_ids_and_empty_input()
    {
        using var app = TestApp.Create();
        var books = app.Get<BookPureAppService>();
        var tenants = app.Get<ICurrentTenant>();
        BookDto mine = Dto("Mine"), theirs = Dto("Theirs");
        Guid tenant = Guid.NewGuid(), other = Guid.NewGuid();

        using (tenants.Change(other))
        {
            await books.CreateManyItemAsync([theirs]);
        }

        using (tenants.Change(tenant))
        {
            await books.CreateManyItemAsync([mine]);
            // Inside a tenant, only that tenant's row is deleted, so Theirs survives despite being
            // listed.
            Assert.Equal(1, await books.HardDeleteManyAsync([mine.Id, theirs.Id]));
            Assert.Equal(0, await books.HardDeleteManyAsync([Guid.NewGuid()]));
            // Unknown ids give 0 from the bulk delete and false from the single delete.
            Assert.False(await books.HardDeleteAsync(Guid.NewGuid()));
        }

        var row = Assert.Single(await AllRowsAsync(app));
        Assert.Equal(("Theirs", other), (row.Name, row.TenantId));
        // Null and empty inputs both return 0 without writing.
        Assert.Equal(0, await books.CreateManyItemAsync(null));
        Assert.Equal(0, await books.CreateManyItemAsync([]));
    }
}
