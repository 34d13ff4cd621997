/*
 * Rewrites an Excel workbook, which is a zip package, so that its theme XML drops custDash
 * elements that some export components emit in a nonstandard way. NeedsNormalize first checks the
 * theme part cheaply. Only when custDash appears is the archive rebuilt entry by entry, with the
 * theme text cleaned by two regex passes. Any failure returns the input bytes unchanged.
 */
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;

namespace Oblalix.Web.Foundation;

/// <summary>
/// 兼容部分 Excel 导出组件生成的非规范主题 XML。
/// </summary>
public static class ExcelThemeNormalizer
{
    private const string ThemeEntryName = "xl/theme/theme1.xml";

    public static byte[] Normalize(byte[] workbookBytes)
    {
        // Null or empty input is returned as is, with no attempt to open it as a zip.
        if (workbookBytes == null || workbookBytes.Length == 0)
        {
            return workbookBytes;
        }

        try
        {
            if (!NeedsNormalize(workbookBytes))
            {
                return workbookBytes;
            }

            using var input = new MemoryStream(workbookBytes);
            using var source = new ZipArchive(input, ZipArchiveMode.Read);
            using var output = new MemoryStream();
            // leaveOpen is true so the output stream can still be read after the archive is
            // disposed; that dispose writes the zip directory, so ToArray must come after this
            // block.
            using (var target = new ZipArchive(output, ZipArchiveMode.Create, true))
            {
                foreach (var sourceEntry in source.Entries)
                {
                    // Every entry is recompressed at Optimal level under its original path; only
                    // the theme entry's content changes.
                    var targetEntry = target.CreateEntry(sourceEntry.FullName, CompressionLevel.Optimal);
                    using var targetStream = targetEntry.Open();
                    using var sourceStream = sourceEntry.Open();
                    if (string.Equals(sourceEntry.FullName, ThemeEntryName, StringComparison.OrdinalIgnoreCase))
                    {
                        using var reader = new StreamReader(sourceStream, Encoding.UTF8);
                        var normalized = NormalizeTheme(reader.ReadToEnd());
                        // Writes UTF-8 without a byte-order mark.
                        using var writer = new StreamWriter(targetStream, new UTF8Encoding(false));
                        writer.Write(normalized);
                    }
                    else
                    {
                        sourceStream.CopyTo(targetStream);
                    }
                }
            }

            return output.ToArray();
        }
        catch
        {
            // Invalid zip data or any error during the rewrite falls back to the original bytes.
            return workbookBytes;
        }
    }

    private static string NormalizeTheme(string theme)
    {
        // Inside an a:ln element, a custDash that follows a prstDash is removed and the prstDash
        // is kept. For example, <a:ln><a:prstDash val="dash"/><a:custDash/></a:ln> becomes
        // <a:ln><a:prstDash val="dash"/></a:ln>. A paired custDash must follow the prstDash with
        // no gap, but a self-closing one may follow after whitespace.
        theme = Regex.Replace(
            theme,
            @"(<a:ln\b[^>]*>(?:(?!</a:ln>).)*?<a:prstDash\b[^>]*/?>)(?:(?:<a:custDash\b[^>]*>.*?</a:custDash>)|\s*<a:custDash\b[^>]*/>)",
            "$1",
            RegexOptions.Singleline);

        // A second pass removes the empty or self-closing custDash elements that remain anywhere
        // in the text; a custDash that has child content and does not follow a prstDash stays.
        return Regex.Replace(theme, @"<a:custDash\b[^>]*>\s*</a:custDash>|<a:custDash\b[^>]*/>", string.Empty);
    }

    private static bool NeedsNormalize(byte[] workbookBytes)
    {
        using var input = new MemoryStream(workbookBytes);
        using var archive = new ZipArchive(input, ZipArchiveMode.Read);
        var entry = archive.GetEntry(ThemeEntryName);
        if (entry == null)
        {
            return false;
        }

        using var stream = entry.Open();
        using var reader = new StreamReader(stream, Encoding.UTF8);
        var theme = reader.ReadToEnd();
        // This is an ordinal text search, so any occurrence counts, even one in an attribute or
        // comment; a workbook with no theme part is never rewritten.
        return theme.Contains("custDash", StringComparison.Ordinal);
    }
}
