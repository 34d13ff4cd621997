/*
 * Tests the workbook helpers that sit beside the exports. MyExcelHelper adds error reasons to an
 * uploaded sheet, and TelvarelExcelHelper<T> turns rows into objects by Display names.
 * FillDataToExcelHelper inserts objects under a template header, ExcelThemeNormalizer rewrites
 * theme XML inside the xlsx zip, and ExcelImportValidationHelper checks imported values. Inputs
 * are built with ExcelFiles or, for themes, as a bare zip from Zip, and outputs are read back with
 * ExcelFiles.Read or Entry. No application instance is needed; each helper is called directly.
 */
using System.ComponentModel.DataAnnotations;
using System.IO.Compression;
using System.Text;
using NPOI.SS.UserModel;
using Oblalix.Web.Foundation.HelperTelvarel;
using Volo.Abp;

namespace Oblalix.Web.Foundation.Tests;

public class ExcelHelperTests
{
    /// <summary>
    /// Import target covering a string, an int, a nullable int with a non-null default, a bool, a
    /// nullable date and an enum, each matched by its Display name.
    /// </summary>
    public class Staff
    {
        [Display(Name = "姓名")] public string Name { get; set; }
        [Display(Name = "年龄")] public int Age { get; set; }
        /// <summary>
        /// Defaults to 1, so a null after import proves that an empty cell was written as null
        /// rather than left untouched.
        /// </summary>
        [Display(Name = "分数")] public int? Score { get; set; } = 1;
        [Display(Name = "在职")] public bool Active { get; set; }
        [Display(Name = "入职日期")] public DateTime? Joined { get; set; }
        [Display(Name = "级别")] public ExcelExportTests.Level Level { get; set; }
    }

    /// <summary>
    /// Fill source; the template header matches these Display names.
    /// </summary>
    public class Line
    {
        [Display(Name = "书名")] public string Name { get; set; }
        [Display(Name = "价格")] public int Price { get; set; }
        [Display(Name = "备注")] public string Note { get; set; }
    }

    /// <summary>
    /// The DrawingML namespace declaration, so theme XML with the a: prefix parses.
    /// </summary>
    private const string ThemeNs = "xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\"";

    /// <summary>
    /// Builds a minimal zip holding only a theme entry and a workbook entry, which is enough for
    /// the normalizer to find theme1.xml.
    /// </summary>
    private static byte[] Zip(string theme)
    {
        using var stream = new MemoryStream();
        // leaveOpen is true, and the archive is disposed before ToArray because a zip's central
        // directory is written only on dispose; reading the stream inside the block would give an
        // incomplete archive.
        using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
        {
            foreach (var (name, text) in new[] { ("xl/theme/theme1.xml", theme), ("xl/workbook.xml", "<workbook/>") })
            {
                // Each writer is disposed before the next entry is created, since a ZipArchive in
                // Create mode allows only one open entry at a time.
                using var writer = new StreamWriter(zip.CreateEntry(name).Open());
                writer.Write(text);
            }
        }
        return stream.ToArray();
    }

    /// <summary>
    /// Reads one entry back as UTF-8 text; the ! assumes the entry exists, so a missing entry
    /// throws here.
    /// </summary>
    private static string Entry(byte[] zip, string name)
    {
        using var archive = new ZipArchive(new MemoryStream(zip));
        using var reader = new StreamReader(archive.GetEntry(name)!.Open(), Encoding.UTF8);
        return reader.ReadToEnd();
    }

    [Fact]
    public void Error_reasons_are_added_as_a_last_column_row_by_row()
    {
        var source = ExcelFiles.Xlsx(new object[] { "姓名", "年龄" }, new object[] { "张三", 30 }, new object[] { "李四", 41 });

        // Three reasons for two data rows: reason i goes to data row i + 1, a null leaves the cell
        // empty, and the surplus third reason makes a new row 3 with no data.
        var sheet = ExcelFiles.Read(MyExcelHelper.Instance.AddErrorMessage(source, new[] { "年龄过大", null, "多余" }));

        // The header gains 错误原因 after the last existing column.
        Assert.Equal(new[] { "姓名", "年龄", "错误原因" }, ExcelFiles.Row(sheet, 0, 3));
        Assert.Equal(new[] { "张三", "30", "年龄过大" }, ExcelFiles.Row(sheet, 1, 3));
        Assert.Equal(new[] { "李四", "41", "" }, ExcelFiles.Row(sheet, 2, 3));
        Assert.Equal(new[] { "", "", "多余" }, ExcelFiles.Row(sheet, 3, 3));
    }

    [Fact]
    public void Rows_become_items_by_display_names()
    {
        var bytes = ExcelFiles.Xlsx(
            new object[] { "姓名", "年龄", "备注", " 分数 ", "在职", "入职日期", "级别" },
            new object[] { "张三", 30, "x", 88, true, new DateTime(2020, 3, 1), 1 },
            null,
            new object[] { " 李四 ", 41.0, "y", "", false });

        // Row 2 is entirely missing and yields no item, so three rows give two items. 备注 has no
        // Staff property and is ignored, while " 分数 " still matches 分数 despite its spaces.
        var items = TelvarelExcelHelper<Staff>.Instance.GetItems(bytes);

        Assert.Equal(2, items.Count);
        Assert.Equal(("张三", 30, (int?)88, true), (items[0].Name, items[0].Age, items[0].Score, items[0].Active));
        // For 李四, surrounding spaces are trimmed, 41.0 converts to the int 41, and an empty string
        // makes Score null despite its default of 1. The absent Joined and Level cells give null
        // and the first enum value.
        Assert.Equal(("李四", 41, (int?)null, false), (items[1].Name, items[1].Age, items[1].Score, items[1].Active));
        Assert.Equal((new DateTime(2020, 3, 1), (DateTime?)null), (items[0].Joined, items[1].Joined));
        // Level 1 in the sheet maps by number to High.
        Assert.Equal((ExcelExportTests.Level.High, ExcelExportTests.Level.Low), (items[0].Level, items[1].Level));
    }

    [Fact]
    public async Task Template_is_filled_below_its_header_matching_display_names_without_whitespace()
    {
        // The header cells 书 名 (with a space) and 价格 (with a line break) still match once
        // whitespace is removed. 合计 below them is a footer that filling must push down.
        var template = ExcelFiles.Xlsx(new object[] { "书 名", "价\n格", "备注" }, new object[] { "合计" });
        var lines = new object[] { new Line { Name = "甲", Price = 10, Note = "n1" }, new Line { Name = "乙", Price = 20, Note = "n2" } };

        // The filter drops Note, so its matched column stays empty.
        var result = await FillDataToExcelHelper.FillAsync(new MemoryStream(template), lines, propertyFilter: p => p.Name == nameof(Line.Note));
        // Rewinds the result stream so it is read from its start.
        result.Position = 0;

        var sheet = ExcelFiles.Read(((MemoryStream)result).ToArray());
        Assert.Equal(new[] { "甲", "10", "" }, ExcelFiles.Row(sheet, 1, 3));
        Assert.Equal(new[] { "乙", "20", "" }, ExcelFiles.Row(sheet, 2, 3));
        // Two rows were inserted under the header, moving 合计 from row 1 to row 3, and nothing was
        // added after it.
        Assert.Equal("合计", sheet.GetRow(3).GetCell(0).StringCellValue);
        Assert.Equal(3, sheet.LastRowNum);
    }

    [Fact]
    public async Task Fill_by_sheet_name_copies_the_source_row_style_and_leaves_other_sheets()
    {
        // The first sheet has its own content, which must come through untouched.
        var workbook = ExcelFiles.NewWorkbook("First", new object[] { "书名" }, new object[] { "end" });
        var second = workbook.CreateSheet("Second");
        ExcelFiles.Fill(second, new[] { new object[] { "书名", "价格" }, new object[] { "样式", 0 } });
        // A 0.00 format on the Price cell of the style row; the filled row must copy it.
        var style = workbook.CreateCellStyle();
        style.DataFormat = workbook.CreateDataFormat().GetFormat("0.00");
        second.GetRow(1).GetCell(1).CellStyle = style;

        // The header is row 0, the style source is row 1, and data starts at row 1. The new row
        // therefore goes in where the source row was, and 样式 moves down to row 2.
        var result = await FillDataToExcelHelper.FillAsync(new MemoryStream(ExcelFiles.Save(workbook)), new FillDataToExcelHelper.SheetFillDataInfo
        {
            SheetName = "Second", HeadRowIndex = 0, SrcRowIndex = 1, StartRowIndex = 1,
            FillDatas = new object[] { new Line { Name = "甲", Price = 10 } }
        });
        result.Position = 0;

        // WorkbookFactory.Create detects the format from the stream rather than assuming xlsx.
        var filled = WorkbookFactory.Create(result);
        Assert.Equal("end", filled.GetSheet("First").GetRow(1).GetCell(0).StringCellValue);
        var sheet = filled.GetSheet("Second");
        Assert.Equal(new[] { "甲", "10" }, ExcelFiles.Row(sheet, 1, 2));
        Assert.Equal("0.00", sheet.GetRow(1).GetCell(1).CellStyle.GetDataFormatString());
        Assert.Equal("样式", sheet.GetRow(2).GetCell(0).StringCellValue);
    }

    [Fact]
    public void Theme_custDash_after_prstDash_is_removed_and_clean_workbooks_are_returned_as_is()
    {
        var theme = $"<a:theme {ThemeNs}><a:ln w=\"9525\"><a:prstDash val=\"solid\"/><a:custDash><a:ds d=\"1\" sp=\"1\"/></a:custDash></a:ln></a:theme>";

        // Only theme1.xml changes: the custDash that follows prstDash is removed together with its
        // children.
        var normalized = ExcelThemeNormalizer.Normalize(Zip(theme));

        Assert.Equal($"<a:theme {ThemeNs}><a:ln w=\"9525\"><a:prstDash val=\"solid\"/></a:ln></a:theme>", Entry(normalized, "xl/theme/theme1.xml"));
        // Other entries pass through unchanged.
        Assert.Equal("<workbook/>", Entry(normalized, "xl/workbook.xml"));
        var clean = ExcelFiles.Xlsx(new object[] { "a" });
        // A workbook that needs no change comes back as the same array instance, not as a copy.
        Assert.Same(clean, ExcelThemeNormalizer.Normalize(clean));
    }

    [Fact]
    public void Theme_normalizer_drops_lone_empty_custDash_and_returns_unreadable_input_unchanged()
    {
        // A self-closing empty custDash and an empty open-close pair are both removed, even with
        // no prstDash before them.
        var lone = Zip($"<a:theme {ThemeNs}><a:ln><a:custDash/></a:ln><a:ln><a:custDash></a:custDash></a:ln></a:theme>");
        Assert.Equal($"<a:theme {ThemeNs}><a:ln></a:ln><a:ln></a:ln></a:theme>", Entry(ExcelThemeNormalizer.Normalize(lone), "xl/theme/theme1.xml"));

        var notZip = Encoding.UTF8.GetBytes("custDash");
        // Bytes that are not a zip come back as the same instance even when they contain custDash,
        // and null gives null.
        Assert.Same(notZip, ExcelThemeNormalizer.Normalize(notZip));
        Assert.Null(ExcelThemeNormalizer.Normalize(null));
    }

    [Fact]
    public void Import_checks_duplicates_item_names_dictionary_codes_and_yes_no()
    {
        var errors = new List<ExcelImportRowError>();
        // Values and row numbers pair up by position. Comparison trims and ignores case, nulls are
        // skipped, and each repeat cites the first row holding that value. Trace: " a1" at row 7
        // matches A1 at row 3, and "b " at row 10 matches B at row 8. The last A1, at row 11,
        // cites row 3 rather than row 7. Messages show the trimmed value as written.
        ExcelImportValidationHelper.MarkDuplicates(
            new List<string> { "A1", " a1", "B", null, "b ", "A1" }, new List<int> { 3, 7, 8, 9, 10, 11 }, x => x, "编码", errors);
        Assert.Equal(new[] { "第 7 行：编码 a1 与第 3 行重复", "第 10 行：编码 b 与第 8 行重复", "第 11 行：编码 A1 与第 3 行重复" },
            errors.Select(e => e.ToString()));

        // Names are trimmed, nulls and blanks are dropped, and duplicates are removed
        // case-sensitively, so x and X both stay, in first-seen order.
        Assert.Equal(new[] { "x", "X", "y" }, ExcelImportValidationHelper.CollectItemNames(new[] { " x", "x", "X", null, " ", "y" }));

        var codes = new Dictionary<string, string> { ["男"] = "1" };
        // The text is trimmed before lookup; unknown or blank text gives null.
        Assert.Equal("1", ExcelImportValidationHelper.ResolveDictionaryCode(codes, " 男 "));
        Assert.Null(ExcelImportValidationHelper.ResolveDictionaryCode(codes, "未知"));
        Assert.Null(ExcelImportValidationHelper.ResolveDictionaryCode(codes, " "));

        // These exact spellings are accepted after trimming, as " 有 " shows. A mixed case such as
        // tRUE, the English yes, empty text and null all give null.
        foreach (var yes in new[] { "true", "True", "TRUE", "1", "Y", "y", "是", " 有 " })
            Assert.True(ExcelImportValidationHelper.ParseYesNo(yes), yes);
        foreach (var no in new[] { "false", "False", "FALSE", "0", "N", "n", "否", "无" })
            Assert.False(ExcelImportValidationHelper.ParseYesNo(no), no);
        foreach (var neither in new[] { null, "", "yes", "tRUE" })
            Assert.Null(ExcelImportValidationHelper.ParseYesNo(neither));
    }

    [Fact]
    public async Task Excel_helpers_reject_missing_input_bad_cells_and_rows_out_of_range()
    {
        // Age holds 三十, text that cannot become an int.
        var sheet = ExcelFiles.Xlsx(new object[] { "姓名", "年龄" }, new object[] { "张三", "三十" });

        Assert.Throws<UserFriendlyException>(() => MyExcelHelper.Instance.AddErrorMessage(null, new[] { "e" }));
        Assert.Throws<UserFriendlyException>(() => MyExcelHelper.Instance.AddErrorMessage(sheet, null));
        // headRowIndex 5 is past the sheet's last row.
        Assert.Throws<UserFriendlyException>(() => MyExcelHelper.Instance.AddErrorMessage(sheet, new[] { "e" }, headRowIndex: 5));

        // Empty bytes fail with ArgumentException, not with the user-facing type.
        Assert.Throws<ArgumentException>(() => TelvarelExcelHelper<Staff>.Instance.GetItems(Array.Empty<byte>()));
        Assert.Throws<UserFriendlyException>(() => TelvarelExcelHelper<Staff>.Instance.GetItems(sheet, headRowIndex: 5));
        var bad = Assert.Throws<UserFriendlyException>(() => TelvarelExcelHelper<Staff>.Instance.GetItems(sheet));
        // The message names the cell by 0-based indexes: row 1, column 1 is the Age of the first
        // data row.
        Assert.Contains("行索引: 1, 列索引: 1", bad.Message);

        // A template whose header is its last row has no row to start filling at.
        var headerOnly = ExcelFiles.Xlsx(new object[] { "书名" });
        await Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => FillDataToExcelHelper.FillAsync(new MemoryStream(headerOnly), new object[] { new Line() }));
        // A header row index past the end of the sheet fails the same way.
        await Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => FillDataToExcelHelper.FillAsync(new MemoryStream(sheet), new object[] { new Line() }, headRowIndex: 3));
    }
}
