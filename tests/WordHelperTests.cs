/*
 * Builds a Word template under Desktop/Template in a temporary home, runs
 * IWordHelper.Batchgenerate over two Survey items, and reads back the paragraph text of each
 * output document. The test checks that one document is written per item, including placeholders
 * split across runs, with file names built from the item's index and TableComment.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;

namespace Oblalix.Web.Foundation.Tests;

public class WordHelperTests
{
    /// <summary>
    /// Property names match the {Name}, {Owner} and {TableComment} placeholders in the template.
    /// </summary>
    public class Survey
    {
        public string Name { get; set; }
        public string Owner { get; set; }
        public string TableComment { get; set; }
    }

    /// <summary>
    /// Each string becomes its own run with preserved spacing, so "{Na" and "me}" place one
    /// placeholder across two runs.
    /// </summary>
    private static Paragraph Runs(params string[] texts) =>
        new(texts.Select(t => new Run(new Text(t) { Space = SpaceProcessingModeValues.Preserve })));

    [Fact]
    public async Task One_word_document_per_item_with_split_placeholders_replaced()
    {
        using var home = new ExcelFiles.TempHome();
        var templateDir = Path.Combine(home.Path, "Desktop", "Template");
        Directory.CreateDirectory(templateDir);
        using (var doc = WordprocessingDocument.Create(Path.Combine(templateDir, "Template.docx"), WordprocessingDocumentType.Document))
        {
            doc.AddMainDocumentPart().Document = new Document(new Body(
                Runs("名称：{Na", "me}，负责人：", "{Owner}"),
                Runs("{TableComment}"),
                Runs("固定")));
        }

        using var app = TestApp.Create();
        await app.Get<IWordHelper>().Batchgenerate(new[]
        {
            new Survey { Name = "甲系统", Owner = "张三", TableComment = "平台/A" },
            new Survey { Name = "乙", Owner = null, TableComment = "B" },
        });

        var output = Path.Combine(home.Path, "Desktop", "WordBatchOutput");
        // The names are a 1-based index, a fixed middle part and TableComment, with "/" turned
        // into "_" ("平台/A" gives "平台_A"); the paragraph text itself keeps the "/".
        Assert.Equal(new[] { "1_数据摸底调查表_平台_A.docx", "2_数据摸底调查表_B.docx" },
            Directory.GetFiles(output).Select(Path.GetFileName).OrderBy(n => n));
        Assert.Equal(new[] { "名称：甲系统，负责人：张三", "平台/A", "固定" }, Paragraphs(Path.Combine(output, "1_数据摸底调查表_平台_A.docx")));
        // A null Owner becomes empty text, and a paragraph without placeholders is copied
        // unchanged.
        Assert.Equal(new[] { "名称：乙，负责人：", "B", "固定" }, Paragraphs(Path.Combine(output, "2_数据摸底调查表_B.docx")));
    }

    private static string[] Paragraphs(string path)
    {
        using var doc = WordprocessingDocument.Open(path, false);
        // InnerText joins the runs of each paragraph, so the comparison ignores how the text is
        // split into runs.
        return doc.MainDocumentPart!.Document.Body!.Elements<Paragraph>().Select(p => p.InnerText).ToArray();
    }
}
