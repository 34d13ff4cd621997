using Microsoft.Extensions.Logging;
using NPOI.SS.UserModel;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using Volo.Abp;

namespace Oblalix.Web.Foundation
{
    /// <summary>
    /// Excel helper class for handling data extraction, formatting, and processing.
    /// </summary>
    /// <typeparam name="TItem">A class type with a parameterless constructor.</typeparam>
    public class TelvarelExcelHelper<TItem> where TItem : class, new()
    {

        #region 属性

        /// <summary>
        /// Binding flags for public instance properties that can be read and written.
        /// </summary>
        private static readonly BindingFlags PropertyBindFlags =
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty | BindingFlags.SetProperty;

        /// <summary>
        /// 单例
        /// </summary>
        public static readonly TelvarelExcelHelper<TItem> Instance = new TelvarelExcelHelper<TItem>();

        #endregion



        #region 导入



        #region 获取导入数据

        /// <summary>
        /// Parses an Excel file and maps rows to a collection of T items.
        /// </summary>
        /// <param name="bytes">The byte array representing the Excel file.</param>
        /// <param name="headRowIndex">The index of the header row in the Excel sheet (default is 0).</param>
        /// <param name="startRowIndex">The index of the first data row to process (default is 1).</param>
        /// <returns>A list of populated items of type T.</returns>
        /// <exception cref="ArgumentException">Thrown when the input byte array is null or empty.</exception>
        /// <exception cref="UserFriendlyException">Thrown when the Excel file format is invalid or parsing fails.</exception>
        public virtual List<TItem> GetItems(byte[] bytes, int headRowIndex = 0, int startRowIndex = 1)
        {
            // Empty input is rejected up front, so WorkbookFactory is never asked to sniff a
            // zero-length stream.
            if (bytes == null || bytes.Length == 0)
            {
                throw new ArgumentException("输入的字节数组不能为空或空值。", nameof(bytes));
            }

            using var memoryStream = new System.IO.MemoryStream(bytes);
            // WorkbookFactory detects the format from the content, so both .xls and .xlsx bytes
            // are accepted; only the first sheet is ever read.
            var workbook = WorkbookFactory.Create(memoryStream);
            var sheet = workbook.GetSheetAt(0);

            if (sheet == null)
            {
                throw new UserFriendlyException("Excel 文件中未找到有效的工作表。");
            }

            var headRow = sheet.GetRow(headRowIndex);
            if (headRow == null)
            {
                throw new UserFriendlyException($"未找到表头行，索引: {headRowIndex}。");
            }

            // Only header captions that match a property's Display name get a setter; unknown
            // columns are ignored, and a property with no matching caption keeps its default
            // value.
            var propertySetterDict = InitPropertySetterBasedOnColIndexDict(headRow);
            // Find the maximum column index found in headers
            int maxColumnIndex = propertySetterDict.Keys.DefaultIfEmpty(-1).Max();

            var items = new List<TItem>();

            // Iterate through data rows starting from startRowIndex up to the last row
            for (int r = startRowIndex; r <= sheet.LastRowNum; r++)
            {
                var dataRow = sheet.GetRow(r);
                if (dataRow == null)
                {
                    // Physically missing rows produce no item, so the list can hold fewer entries
                    // than the sheet's row range and item positions can drift from sheet row
                    // numbers.
                    continue;
                }

                // A fresh item per row, so values never leak between rows; blank cells leave the
                // constructor defaults.
                var item = new TItem();

                // Extract values for each mapped column and assign to item properties
                for (int col = 0; col <= maxColumnIndex; col++)
                {
                    if (propertySetterDict.TryGetValue(col, out var setter))
                    {
                        var cell = dataRow.GetCell(col);
                        if (cell != null)
                        {
                            try
                            {
                                setter(item, cell);
                            }
                            catch (Exception ex)
                            {
                                // The first bad cell aborts the whole import; the reported row and
                                // column are zero-based sheet indices.
                                throw new UserFriendlyException($"处理单元格时发生错误。行索引: {r}, 列索引: {col}, 错误信息: {ex.Message}");
                            }
                        }
                    }
                }
                // Rows whose mapped cells are all empty are still added as default-valued items.
                items.Add(item);
            }

            return items;
        }

        /// <summary>
        /// Initializes a dictionary mapping column indexes to property setter delegates based on the header row.
        /// </summary>
        /// <param name="headRow">The header row of the Excel sheet.</param>
        /// <returns>A dictionary where the key is the column index and the value is the setter delegate.</returns>
        /// <exception cref="ArgumentNullException">Thrown if the header row is null.</exception>
        protected virtual Dictionary<int, Action<TItem, ICell>> InitPropertySetterBasedOnColIndexDict(IRow headRow)
        {
            if (headRow == null)
            {
                throw new ArgumentNullException(nameof(headRow), "表头行不能为空。");
            }

            var propertySetterDict = InitPropertySetterBasedOnNameDict();
            var result = new Dictionary<int, Action<TItem, ICell>>();

            // LastCellNum is one past the last cell index, so < covers every header cell.
            for (int col = 0; col < headRow.LastCellNum; col++)
            {
                var cell = headRow.GetCell(col);
                // Header cells of any type are read as text, so a numeric caption such as a year
                // is matched like any other instead of making NPOI throw.
                string headerText = cell == null ? null : GetCellValue(cell)?.ToString();
                if (!string.IsNullOrWhiteSpace(headerText))
                {
                    if (propertySetterDict.TryGetValue(headerText, out var setter))
                    {
                        // If two header columns share a caption, both columns map to the same
                        // property and the rightmost one wins for each row.
                        result[col] = setter;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Initializes a dictionary mapping display names to property setter delegates based on reflection.
        /// </summary>
        /// <returns>A dictionary containing header names and their corresponding setter delegates.</returns>
        protected virtual Dictionary<string, Action<TItem, ICell>> InitPropertySetterBasedOnNameDict()
        {
            var propertySetterDict = new Dictionary<string, Action<TItem, ICell>>();
            var propertyInfos = typeof(TItem).GetProperties(PropertyBindFlags);

            foreach (var propertyInfo in propertyInfos)
            {
                var display = propertyInfo.GetCustomAttribute<DisplayAttribute>(false);
                if (!string.IsNullOrWhiteSpace(display?.Name))
                {
                    // Call the virtual method which can be customized by subclasses
                    propertySetterDict[display.Name] = GetPropertySetterBasedOnCell(propertyInfo);
                }
            }
            return propertySetterDict;
        }

        /// <summary>
        /// Creates a setter action for a specific property based on its type.
        /// Handles nullable types and performs basic type conversion.
        /// </summary>
        /// <param name="propertyInfo">The reflection information of the target property.</param>
        /// <returns>An action that sets the property value from an Excel cell.</returns>
        protected virtual Action<TItem, ICell> GetPropertySetterBasedOnCell(PropertyInfo propertyInfo)
        {
            if (propertyInfo == null)
            {
                throw new ArgumentNullException(nameof(propertyInfo), "属性信息不能为空。");
            }

            var isNullable = propertyInfo.PropertyType.IsGenericType && propertyInfo.PropertyType.GetGenericTypeDefinition() == typeof(Nullable<>);

            // Setters are built against the underlying type, e.g. int? converts the cell value to
            // int.
            var targetType = isNullable ? Nullable.GetUnderlyingType(propertyInfo.PropertyType) : propertyInfo.PropertyType;

            if (targetType == null)
            {
                throw new InvalidOperationException($"无法确定属性 {propertyInfo.Name} 的目标类型。");
            }

            return (item, cell) =>
            {
                try
                {
                    var value = GetCellValue(cell);
                    if (value == null)
                    {
                        // An empty cell clears a nullable property but leaves a non-nullable one
                        // at its current value.
                        if (isNullable)
                        {
                            propertyInfo.SetValue(item, null);
                        }
                        return;
                    }

                    // Date-formatted cells arrive as DateTime, other numeric cells as double, so
                    // Convert.ChangeType rounds for integer targets (2.5 to 2 under banker's
                    // rounding); an enum takes the value converted to its underlying type.
                    object convertedValue = targetType.IsEnum
                        ? Enum.ToObject(targetType, Convert.ChangeType(value, Enum.GetUnderlyingType(targetType)))
                        : Convert.ChangeType(value, targetType);
                    propertyInfo.SetValue(item, convertedValue);
                }
                catch (Exception ex)
                {
                    throw new InvalidOperationException($"设置属性 {propertyInfo.Name} 时发生错误。单元格值: {cell}, 错误信息: {ex.Message}", ex);
                }
            };
        }

        /// <summary>
        /// Extracts a raw value from an NPOI ICell based on its CellType.
        /// </summary>
        /// <param name="cell">The Excel cell to extract the value from.</param>
        /// <param name="cellType">The type of the Excel cell. If null, uses the cell's actual CellType property.</param>
        /// <returns>An object representing the raw value of the cell (e.g., string, double, DateTime, bool), or null if empty.</returns>
        protected virtual object? GetCellValue(ICell cell, CellType? cellType = null)
        {
            // Formula cells recurse once with the cached result type, so the stored result is read
            // without re-evaluating the formula.
            var ct = cellType ?? cell.CellType;

            return ct switch
            {
                CellType.Boolean => cell.BooleanCellValue,
                CellType.Numeric => DateUtil.IsCellDateFormatted(cell) ? cell.DateCellValue : cell.NumericCellValue,
                CellType.String => string.IsNullOrWhiteSpace(cell.StringCellValue) ? null : cell.StringCellValue.Trim(),
                CellType.Formula => GetCellValue(cell, cell.CachedFormulaResultType),
                _ => null
            };
        }
        #endregion


        #endregion
    }
}
