/*
 * Tests the IAppAssistant Excel exports end to end. Each test builds a TestApp, exports the fixed
 * People rows or one Typed row, and reads the bytes back with NPOI through ExcelFiles. The checks
 * cover cell text, cell types, merged regions and row counts. ExcelFiles writes workbooks from
 * rows of plain values and reads any sheet back as strings, so assertions compare string arrays.
 * Template exports read their file from the ExportTemplate folder under Settings:FileSavePath, so
 * those tests first point that setting at a fresh temp folder, write t.xlsx there, and delete the
 * folder in finally.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.Extensions.Configuration;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Oblalix.Net.Core;
using Volo.Abp;

namespace Oblalix.Web.Foundation.Tests;

/// <summary>Workbooks written and read with NPOI, and a HOME of the test's own, for the Excel and Word tests.</summary>
internal static class ExcelFiles
{
    /// <summary>
    /// Puts the rows into a single sheet named Sheet1 and returns the saved bytes; used for import
    /// input, templates and source files alike.
    /// </summary>
    public static byte[] Xlsx(params object[][] rows) => Save(NewWorkbook("Sheet1", rows));

    public static XSSFWorkbook NewWorkbook(string sheetName, params object[][] rows)
    {
        var workbook = new XSSFWorkbook();
        // Array entry r becomes sheet row r, so a null entry leaves a gap in the sheet instead of
        // shifting later rows up.
        Fill(workbook.CreateSheet(sheetName), rows);
        return workbook;
    }

    public static void Fill(ISheet sheet, object[][] rows)
    {
        for (var r = 0; r < rows.Length; r++)
        {
            // A null row creates no row at all, so sheet.GetRow(r) stays null there, which lets
            // importers be tested against a truly missing row.
            if (rows[r] == null) continue;
            var row = sheet.CreateRow(r);
            for (var c = 0; c < rows[r].Length; c++)
            {
                switch (rows[r][c])
                {
                    // A null value creates no cell, so the column is absent rather than blank.
                    case null: break;
                    case string s: row.CreateCell(c).SetCellValue(s); break;
                    case bool b: row.CreateCell(c).SetCellValue(b); break;
                    // Dates get a yyyy-MM-dd format so that NPOI and DateUtil treat the numeric
                    // cell as a date; each date cell gets a new style, so no other cell's style is
                    // shared or changed.
                    case DateTime d:
                        var cell = row.CreateCell(c);
                        cell.SetCellValue(d);
                        cell.CellStyle = sheet.Workbook.CreateCellStyle();
                        cell.CellStyle.DataFormat = sheet.Workbook.CreateDataFormat().GetFormat("yyyy-MM-dd");
                        break;
                    case var n: row.CreateCell(c).SetCellValue(Convert.ToDouble(n)); break;
                }
            }
        }
    }

    public static byte[] Save(IWorkbook workbook)
    {
        using var stream = new MemoryStream();
        // true keeps the stream open after writing, so its contents can still be copied out below.
        workbook.Write(stream, true);
        return stream.ToArray();
    }

    /// <summary>
    /// Returns only the first sheet, which is where every export under test writes.
    /// </summary>
    public static ISheet Read(byte[] bytes) => new XSSFWorkbook(new MemoryStream(bytes)).GetSheetAt(0);

    /// <summary>
    /// Always returns exactly count strings, with "" for a missing row or cell, so a column an
    /// export left out compares as an empty string. Cells render through ToString, so a numeric 30
    /// reads "30".
    /// </summary>
    public static string[] Row(ISheet sheet, int r, int count) =>
        Enumerable.Range(0, count).Select(c => sheet.GetRow(r)?.GetCell(c)?.ToString() ?? "").ToArray();

    /// <summary>Points HOME at a new temp folder until disposed.</summary>
    public sealed class TempHome : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so the previous HOME is captured
        /// before the constructor overwrites it.
        /// </summary>
        private readonly string _previous = Environment.GetEnvironmentVariable("HOME");
        /// <summary>
        /// A fresh directory for each instance, so tests never share or inherit files.
        /// </summary>
        public string Path { get; } = Directory.CreateTempSubdirectory().FullName;

        public TempHome() => Environment.SetEnvironmentVariable("HOME", Path);

        public void Dispose()
        {
            // Restores HOME first; a null previous value removes the variable again. Delete is
            // recursive, so anything the test wrote under the folder goes with it.
            Environment.SetEnvironmentVariable("HOME", _previous);
            Directory.Delete(Path, true);
        }
    }
}

/// <summary>
/// Exports of People and Typed through IAppAssistant, each test on its own application instance.
/// </summary>
public class ExcelExportTests
{
    public enum Level { Low, High }

    /// <summary>
    /// The four simple-typed properties give export columns 0-3 (Name, Age, City, Note). The List
    /// Tags is skipped and takes no index, so Note sits at index 3.
    /// </summary>
    private class Person
    {
        [Display(Name = "姓名")] public string Name { get; set; }
        public List<string> Tags { get; set; } = new();
        [Display(Name = "年龄")] public int Age { get; set; }
        [Display(Name = "城市")] public string City { get; set; }
        public string Note { get; set; }
    }

    /// <summary>
    /// One row covering each special case of the writer: a 19-digit long, an enum, a normal date,
    /// DateTime.MinValue and a null int?.
    /// </summary>
    private class Typed
    {
        public long Id { get; set; }
        public Level Level { get; set; }
        public DateTime At { get; set; }
        public DateTime Early { get; set; }
        public int? Missing { get; set; }
    }

    /// <summary>
    /// Three rows, so a limit of 2 can be seen cutting off 王五.
    /// </summary>
    private static readonly Person[] People =
    {
        new() { Name = "张三", Age = 30, City = "北京", Note = "x" },
        new() { Name = "李四", Age = 41, City = "上海", Note = "y" },
        new() { Name = "王五", Age = 52, City = "广州", Note = "z" },
    };

    [Fact]
    public async Task List_exports_with_title_merged_headers_limit_and_columns_and_into_templates()
    {
        using var app = TestApp.Create();
        var assistant = app.Get<IAppAssistant>();
        // A merged header over columns 0-1 (Name and Age); it becomes A2:B2 in the row under the
        // title.
        var merge = new List<MergeHeaderInfo> { new() { Title = "基本", StartColumn = 0, EndColumn = 1 } };
        // Column 3 (Note) is switched off; Tags is not a simple type and takes no index.
        var states = new Dictionary<int, bool> { [3] = false };

        // Arguments are the rows, a limit of 2, a title, the merged headers and the column
        // switches. Row 0 holds the title merged over the three live columns (A1:C1), row 1 the
        // merged header, row 2 the column headers, and rows 3-4 the data. LastRowNum 4 proves the
        // third person was cut off.
        var bytes = await assistant.ListToExcelByte(People, 2, "名单", merge, states);
        var sheet = ExcelFiles.Read(bytes);
        Assert.Equal(new[] { "名单", "", "" }, ExcelFiles.Row(sheet, 0, 3));
        Assert.Equal(new[] { "基本", "", "" }, ExcelFiles.Row(sheet, 1, 3));
        // Column 3 is blank in both the header and the data because Note is switched off.
        Assert.Equal(new[] { "姓名", "年龄", "城市", "" }, ExcelFiles.Row(sheet, 2, 4));
        Assert.Equal(new[] { "张三", "30", "北京", "" }, ExcelFiles.Row(sheet, 3, 4));
        Assert.Equal(new[] { "李四", "41", "上海" }, ExcelFiles.Row(sheet, 4, 3));
        Assert.Equal(4, sheet.LastRowNum);
        // Age is written as a number, not as text.
        Assert.Equal(CellType.Numeric, sheet.GetRow(3).GetCell(1).CellType);
        var regions = sheet.MergedRegions.Select(m => m.FormatAsString()).OrderBy(s => s).ToArray();
        Assert.Equal(new[] { "A1:C1", "A2:B2" }, regions);

        // The V2 writer must give the same headers and data rows and the same two merged regions.
        var v2 = ExcelFiles.Read(await assistant.ListToExcelByteV2(People, 2, "名单", merge, states));
        Assert.Equal(ExcelFiles.Row(sheet, 2, 3), ExcelFiles.Row(v2, 2, 3));
        Assert.Equal(ExcelFiles.Row(sheet, 4, 3), ExcelFiles.Row(v2, 4, 3));
        Assert.Equal(2, v2.NumMergedRegions);

        var config = app.Get<IConfiguration>();
        // While FileSavePath points nowhere holding t.xlsx, both template exports fail with a
        // user-facing error.
        await Assert.ThrowsAsync<UserFriendlyException>(() => assistant.ListToExcelByteTemplate(People, templateName: "t.xlsx"));
        await Assert.ThrowsAsync<UserFriendlyException>(() => assistant.ListToExcelByteTemplateV2(People, templateName: "t.xlsx"));

        var dir = Directory.CreateTempSubdirectory().FullName;
        try
        {
            // The exports read this value when they are called, so setting it now takes effect for
            // the calls below.
            config["Settings:FileSavePath"] = dir;
            Directory.CreateDirectory(Path.Combine(dir, "ExportTemplate"));
            await File.WriteAllBytesAsync(Path.Combine(dir, "ExportTemplate", "t.xlsx"), ExcelFiles.Xlsx(new object[] { "人员表" }));

            // row and column count from 1: row 3, column 2 puts the first person at row index 2,
            // column index 1. Row index 1 stays absent and the template title survives. Note is
            // off, and the limit of 2 makes row index 3 the last row.
            var template = ExcelFiles.Read(await assistant.ListToExcelByteTemplate(People, 2, states, "t.xlsx", row: 3, column: 2));
            Assert.Equal("人员表", template.GetRow(0).GetCell(0).StringCellValue);
            Assert.Null(template.GetRow(1));
            Assert.Equal(new[] { "", "张三", "30", "北京", "" }, ExcelFiles.Row(template, 2, 5));
            Assert.Equal(new[] { "", "李四", "41", "上海", "" }, ExcelFiles.Row(template, 3, 5));
            Assert.Equal(3, template.LastRowNum);

            // With no limit and no switches, writing from row 1, column 1 overwrites the template
            // title at A1 with 张三. It includes Note and exports all three people, down to row
            // index 2.
            var templateV2 = ExcelFiles.Read(await assistant.ListToExcelByteTemplateV2(People, null, null, "t.xlsx", row: 1, column: 1));
            Assert.Equal(new[] { "张三", "30", "北京", "x" }, ExcelFiles.Row(templateV2, 0, 4));
            Assert.Equal("王五", templateV2.GetRow(2).GetCell(0).StringCellValue);
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public async Task Export_writes_long_ids_as_text_enums_by_name_dates_as_dates_and_skips_nulls()
    {
        using var app = TestApp.Create();
        var row = new Typed { Id = 1234567890123456789, Level = Level.High, At = new DateTime(2024, 5, 6, 7, 8, 9), Early = DateTime.MinValue };

        // With the default arguments there is no title or merged header, so the headers sit in row
        // 0 and the data in row 1. Properties without Display attributes use their property names
        // as headers.
        var sheet = ExcelFiles.Read(await app.Get<IAppAssistant>().ListToExcelByte(new[] { row }));
        Assert.Equal(new[] { "Id", "Level", "At", "Early", "Missing" }, ExcelFiles.Row(sheet, 0, 5));
        var cells = sheet.GetRow(1);
        // 19 digits: beyond Excel's 15 significant digits.
        Assert.Equal("1234567890123456789", cells.GetCell(0).StringCellValue);
        // Enums are written by name, not by numeric value.
        Assert.Equal("High", cells.GetCell(1).StringCellValue);
        // A normal date becomes a date-formatted numeric cell that reads back to the same instant.
        Assert.True(DateUtil.IsCellDateFormatted(cells.GetCell(2)));
        Assert.Equal(row.At, cells.GetCell(2).DateCellValue);
        // DateTime.MinValue is written as text in yyyy-MM-dd HH:mm:ss form, not as a date cell.
        Assert.Equal("0001-01-01 00:00:00", cells.GetCell(3).StringCellValue);
        // A null value leaves the cell absent, though its header is still written.
        Assert.Null(cells.GetCell(4));
    }

    [Fact]
    public async Task Export_rejects_bad_merge_ranges_start_cells_and_missing_templates()
    {
        using var app = TestApp.Create();
        var assistant = app.Get<IAppAssistant>();
        var dir = Directory.CreateTempSubdirectory().FullName;
        try
        {
            app.Get<IConfiguration>()["Settings:FileSavePath"] = dir;
            Directory.CreateDirectory(Path.Combine(dir, "ExportTemplate"));
            await File.WriteAllBytesAsync(Path.Combine(dir, "ExportTemplate", "t.xlsx"), ExcelFiles.Xlsx(new object[] { "x" }));

            // Person exports 4 columns (0-3).
            var beyond = new List<MergeHeaderInfo> { new() { Title = "g", StartColumn = 2, EndColumn = 4 } };
            // EndColumn 4 is past the last column 3, and 2 to 1 runs backwards; both ranges are
            // refused.
            var reversed = new List<MergeHeaderInfo> { new() { Title = "g", StartColumn = 2, EndColumn = 1 } };
            await Assert.ThrowsAsync<UserFriendlyException>(() => assistant.ListToExcelByte(People, mergeHeaders: beyond));
            await Assert.ThrowsAsync<UserFriendlyException>(() => assistant.ListToExcelByte(People, mergeHeaders: reversed));
            // A missing file and an empty name both fail. Row 0 and column 0 are also rejected,
            // since start cells count from 1.
            await Assert.ThrowsAsync<UserFriendlyException>(() => assistant.ListToExcelByteTemplate(People, templateName: "none.xlsx"));
            await Assert.ThrowsAsync<UserFriendlyException>(() => assistant.ListToExcelByteTemplate(People, templateName: ""));
            await Assert.ThrowsAsync<UserFriendlyException>(() => assistant.ListToExcelByteTemplate(People, templateName: "t.xlsx", row: 0));
            await Assert.ThrowsAsync<UserFriendlyException>(() => assistant.ListToExcelByteTemplate(People, templateName: "t.xlsx", column: 0));
        }
        finally
        {
            // Removes the template folder even when an assertion fails.
            Directory.Delete(dir, true);
        }
    }
}
