/*
 * Exercises BookAppService's Excel export and import inside a temporary home folder whose
 * .local/share subfolder serves as the data folder. Export applies the same predicate and sorting
 * as listing and returns workbook bytes or a FileContentResult without leaving a file behind.
 * Import reads only from the data folder and matches header cells to properties by name or display
 * name. It converts text cells, assigns ids, unique ids and the current tenant, and reports bad
 * input with UserFriendlyException. The last test shows refused list and create permissions
 * blocking export, import and bulk creation.
 */
using Microsoft.AspNetCore.Mvc;
using Volo.Abp;
using Volo.Abp.MultiTenancy;

namespace Oblalix.Web.Foundation.Tests;

public class OneAppServiceExcelTests
{
    /// <summary>
    /// Reads row r by header text. Row 0 is read across LastCellNum cells, each name is found by
    /// its column position, and the cell text is returned, or "" when that cell is absent.
    /// </summary>
    private static string[] Columns(NPOI.SS.UserModel.ISheet sheet, int r, params string[] names)
    {
        var header = ExcelFiles.Row(sheet, 0, sheet.GetRow(0).LastCellNum).ToList();
        return names.Select(n => sheet.GetRow(r).GetCell(header.IndexOf(n))?.ToString() ?? "").ToArray();
    }

    [Fact]
    public async Task Books_export_filtered_to_xlsx_and_import_with_tenant_and_unique_id()
    {
        // Disposing TempHome removes the throwaway home. The data folder is created up front so
        // import files can be written into it.
        using var home = new ExcelFiles.TempHome();
        var dataFolder = Path.Combine(home.Path, ".local", "share");
        Directory.CreateDirectory(dataFolder);
        using var app = TestApp.Create();
        var books = app.Get<BookAppService>();
        await books.CreateAsync(new BookCreateDto { Name = "A", Price = 10, Active = true });
        await books.CreateAsync(new BookCreateDto { Name = "B", Price = 20, Active = true });
        await books.CreateAsync(new BookCreateDto { Name = "C", Price = 30 });

        // The predicate keeps B (20) and C (30), and Sorting by Price puts B first. Active isn't
        // filtered, so inactive C is exported too.
        var input = new KeywordLookupInput { Predicate = "Price > 15", Sorting = "Price" };
        var sheet = ExcelFiles.Read(await books.DownloadExcelAsync(input, "books.xlsx"));
        // LastRowNum is zero-based, so 2 means a header row plus two data rows.
        Assert.Equal(2, sheet.LastRowNum);
        Assert.Equal(new[] { "B", "20", "TRUE" }, Columns(sheet, 1, "Name", "Price", "Active"));
        Assert.Equal(new[] { "C", "30", "FALSE" }, Columns(sheet, 2, "Name", "Price", "Active"));
        // The first export only returns bytes; the requested file name never appears in the data
        // folder.
        Assert.False(File.Exists(Path.Combine(dataFolder, "books.xlsx")));

        // The second export method wraps the same filtered workbook as a downloadable file result
        // carrying the given name.
        var result = Assert.IsType<FileContentResult>(await books.DownloadExcel2022Async(input, "books.xlsx"));
        Assert.Equal("books.xlsx", result.FileDownloadName);
        Assert.Equal(2, ExcelFiles.Read(result.FileContents).LastRowNum);

        // A name that climbs out of the folder is refused, and so is an absolute path outside it
        // on the next line.
        await Assert.ThrowsAsync<UserFriendlyException>(() => books.DownloadExcelAsync(input, "../x.xlsx"));
        await Assert.ThrowsAsync<UserFriendlyException>(() => books.DownloadExcelAsync(input, Path.Combine(home.Path, "x.xlsx")));

        // Only files inside the data folder are imported; a name is taken relative to it.
        var import = ExcelFiles.Xlsx(
            new object[] { "Name", "Price", "Active" },
            new object[] { "D", 40, true },
            new object[] { "E", 50, false });
        // The same workbook is written inside and outside the data folder, so only the location
        // decides whether it is imported.
        await File.WriteAllBytesAsync(Path.Combine(home.Path, "import.xlsx"), import);
        await File.WriteAllBytesAsync(Path.Combine(dataFolder, "import.xlsx"), import);
        await Assert.ThrowsAsync<UserFriendlyException>(() => books.ImportExcelAsync(Path.Combine(home.Path, "import.xlsx")));
        await Assert.ThrowsAsync<UserFriendlyException>(() => books.ImportExcelAsync("../../import.xlsx"));
        // Both refused imports left the three original books untouched.
        Assert.Equal(3, (await books.GetListAsync(new KeywordLookupInput())).TotalCount);
        var tenantId = Guid.NewGuid();
        using (app.Get<ICurrentTenant>().Change(tenantId))
        {
            // The bare name "import.xlsx" resolves inside the data folder.
            Assert.True(await books.ImportExcelAsync("import.xlsx"));
            var imported = (await books.GetListAsync(new KeywordLookupInput { Sorting = "Name" })).Items;
            Assert.Equal(new[] { "D", "E" }, imported.Select(b => b.Name));
            Assert.Equal(new[] { 40, 50 }, imported.Select(b => b.Price));
            Assert.Equal(new[] { true, false }, imported.Select(b => b.Active));
            // Imported rows take the tenant active during import, get non-empty ids, and get two
            // distinct non-blank unique ids.
            Assert.All(imported, b => Assert.Equal(tenantId, b.TenantId));
            Assert.All(imported, b => Assert.NotEqual(Guid.Empty, b.Id));
            Assert.Equal(2, imported.Select(b => b.UniqueId).Where(u => !string.IsNullOrWhiteSpace(u)).Distinct().Count());
        }

        // Outside the tenant scope, the imported rows are filtered out and only the three host
        // books count.
        Assert.Equal(3, (await books.GetListAsync(new KeywordLookupInput())).TotalCount);
    }

    [Fact]
    public async Task Import_matches_display_names_keeps_given_unique_ids_skips_blank_rows_and_reports_bad_cells()
    {
        using var home = new ExcelFiles.TempHome();
        var dir = Directory.CreateDirectory(Path.Combine(home.Path, ".local", "share")).FullName;
        using var app = TestApp.Create();
        var books = app.Get<BookAppService>();
        var good = Path.Combine(dir, "good.xlsx");
        // The header row holds display names and an unknown column, which is ignored. A row of
        // empty, blank and null cells is skipped. Text "60" becomes 60, the double 70.0 becomes
        // 70, and "0" reads as false.
        await File.WriteAllBytesAsync(good, ExcelFiles.Xlsx(
            new object[] { "书名", "价格", "在售", "UniqueId", "Unknown" },
            new object[] { "F", "60", "是", "u-1", "?" },
            new object[] { "", " ", null },
            new object[] { "G", 70.0, "0" }));
        Assert.True(await books.ImportExcelAsync(good));
        var items = (await books.GetListAsync(new KeywordLookupInput { Sorting = "Name" })).Items;
        Assert.Equal(new[] { "F", "G" }, items.Select(b => b.Name));
        Assert.Equal(new[] { 60, 70 }, items.Select(b => b.Price));
        Assert.Equal(new[] { true, false }, items.Select(b => b.Active));
        // A unique id given in the sheet is kept rather than replaced.
        Assert.Equal("u-1", items[0].UniqueId);
        // Imported outside any tenant, the row has no TenantId.
        Assert.Null(items[0].TenantId);

        var bad = Path.Combine(dir, "bad.xlsx");
        await File.WriteAllBytesAsync(bad, ExcelFiles.Xlsx(
            new object[] { "Name", "Price" },
            new object[] { "H", "abc" }));
        // "abc" can't become an int, so the whole import fails. The message names the first data
        // row and the Price column.
        var error = await Assert.ThrowsAsync<UserFriendlyException>(() => books.ImportExcelAsync(bad));
        Assert.Contains("第1行", error.Message);
        Assert.Contains("Price", error.Message);

        var twice = Path.Combine(dir, "twice.xlsx");
        // Duplicate header names, a missing file and a blank name are each rejected.
        await File.WriteAllBytesAsync(twice, ExcelFiles.Xlsx(new object[] { "Name", "Name" }, new object[] { "I", "J" }));
        await Assert.ThrowsAsync<UserFriendlyException>(() => books.ImportExcelAsync(twice));
        await Assert.ThrowsAsync<UserFriendlyException>(() => books.ImportExcelAsync(Path.Combine(dir, "none.xlsx")));
        await Assert.ThrowsAsync<UserFriendlyException>(() => books.ImportExcelAsync(" "));
        // None of the failed imports added rows; only F and G exist.
        Assert.Equal(2, (await books.GetListAsync(new KeywordLookupInput())).TotalCount);
    }

    [Fact]
    public async Task Refused_list_and_create_permissions_stop_export_import_and_bulk_create()
    {
        using var home = new ExcelFiles.TempHome();
        var dataFolder = Directory.CreateDirectory(Path.Combine(home.Path, ".local", "share")).FullName;
        await File.WriteAllBytesAsync(Path.Combine(dataFolder, "import.xlsx"), ExcelFiles.Xlsx(new object[] { "Name" }, new object[] { "X" }));
        using var app = TestApp.Create();
        var books = app.Get<BookAppService>();
        var pure = app.Get<BookPureAppService>();
        await books.CreateAsync(new BookCreateDto { Name = "A" });
        // Refused is switched on in both services after A was created, so only the later calls are
        // denied.
        books.Refused = pure.Refused = true;

        // Export reports the refusal as UserFriendlyException, while import and bulk creation
        // throw UnauthorizedAccessException.
        await Assert.ThrowsAsync<UserFriendlyException>(() => books.DownloadExcelAsync(new KeywordLookupInput(), "books.xlsx"));
        await Assert.ThrowsAsync<UnauthorizedAccessException>(() => books.ImportExcelAsync("import.xlsx"));
        await Assert.ThrowsAsync<UnauthorizedAccessException>(() => books.CreateManyItemAsync([new BookCreateDto { Name = "B" }]));
        await Assert.ThrowsAsync<UnauthorizedAccessException>(() => books.CreateManyDataAsync([new BookDto { Id = Guid.NewGuid(), Name = "C" }]));
        await Assert.ThrowsAsync<UnauthorizedAccessException>(() => pure.CreateManyItemAsync([new BookDto { Id = Guid.NewGuid(), Name = "D" }]));

        // Only A exists, and listing still works while creation is refused.
        Assert.Equal(["A"], (await books.GetListNopagedAsync()).Select(b => b.Name));
    }
}
