/*
 * Static helpers for checks during Excel batch validation; MarkDuplicates appends entries to the
 * error list it is given, and the other methods return new values without changing their input.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Oblalix.Web.Foundation;

/// <summary>
/// Excel 批量校验的无副作用辅助方法。
/// </summary>
public static class ExcelImportValidationHelper
{
    /// <summary>
    /// rows and rowNos are parallel lists, where rowNos[i] is the Excel row of rows[i]. Keys are
    /// trimmed and compared ignoring case, so "A01" on row 3 and " a01" on row 7 add one error on
    /// row 7 that names row 3.
    /// </summary>
    public static void MarkDuplicates<TImportRow>(List<TImportRow> rows, List<int> rowNos, Func<TImportRow, string> selector, string fieldLabel, List<ExcelImportRowError> errors)
    {
        var firstRows = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        for (var i = 0; i < rows.Count; i++)
        {
            var code = selector(rows[i])?.Trim();
            if (string.IsNullOrWhiteSpace(code))
            {
                continue;
            }

            // A repeat is reported but never stored, so each later copy points back to the first
            // row.
            if (firstRows.TryGetValue(code, out var firstRow))
            {
                errors.Add(new ExcelImportRowError(rowNos[i], $"{fieldLabel} {code} 与第 {firstRow} 行重复"));
                continue;
            }

            firstRows[code] = rowNos[i];
        }
    }

    /// <summary>
    /// Trims, drops blanks and removes exact, case-sensitive repeats, keeping first-seen order.
    /// </summary>
    public static List<string> CollectItemNames(IEnumerable<string> values)
        => values
            .Select(x => x?.Trim())
            .Where(x => !string.IsNullOrWhiteSpace(x))
            .Distinct(StringComparer.Ordinal)
            .ToList();

    public static string ResolveDictionaryCode(IReadOnlyDictionary<string, string> itemCodes, string name)
        => string.IsNullOrWhiteSpace(name) ? null : itemCodes.GetValueOrDefault(name.Trim());

    /// <summary>
    /// Matching is case-sensitive after trimming. Blank or unlisted text gives null, so callers can
    /// tell a missing value from false.
    /// </summary>
    public static bool? ParseYesNo(string value)
        => value?.Trim() switch
        {
            "true" or "True" or "TRUE" or "1" or "Y" or "y" or "是" or "有" => true,
            "false" or "False" or "FALSE" or "0" or "N" or "n" or "否" or "无" => false,
            _ => null
        };
}
