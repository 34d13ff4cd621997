using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Volo.Abp;

namespace Oblalix.Net.Core
{
    /// <summary>
    /// Excel 帮助类（NPOI，.xlsx）：集合与 DataTable 互转，DataTable 导出到 Excel（可带大标题、合并表头或模板），Excel 读入 DataTable
    /// </summary>
    public class XmlExcelHelper
    {
        /// <summary>
        /// 单例
        /// </summary>
        public static readonly XmlExcelHelper Instance = new XmlExcelHelper();

        /// <summary>
        /// 作为 filePath 传入时只生成内存流，不写磁盘
        /// </summary>
        public const string MemoryStreamPath = "MemoryStream";

        private static readonly HashSet<Type> SimpleTypes = new HashSet<Type>
        {
            typeof(string), typeof(bool), typeof(byte), typeof(sbyte), typeof(short), typeof(ushort),
            typeof(int), typeof(uint), typeof(long), typeof(ulong), typeof(float), typeof(double),
            typeof(decimal), typeof(Guid), typeof(DateTime), typeof(DateOnly)
        };

        #region 集合与 DataTable

        /// <summary>
        /// 将集合转换为 DataTable：每个简单类型的公共可读属性一列，列名为属性名，Caption 为 Display（或 DisplayName）名称
        /// </summary>
        /// <typeparam name="T">集合元素类型</typeparam>
        /// <param name="collection">集合</param>
        /// <param name="exportNumber">只取前 exportNumber 项；为 null 时全部</param>
        /// <param name="featureStates">列索引 → 是否保留该列；false 的列被去掉</param>
        /// <returns>DataTable</returns>
        public DataTable ListToDataTable<T>(IReadOnlyList<T> collection, int? exportNumber = null, Dictionary<int, bool> featureStates = null)
        {
            var properties = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0 && IsSimpleType(p.PropertyType))
                .Where((p, index) => featureStates == null || !featureStates.TryGetValue(index, out var keep) || keep)
                .ToList();

            var table = new DataTable(typeof(T).Name);
            foreach (var property in properties)
            {
                var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                // 枚举按名称存为文本
                var column = table.Columns.Add(property.Name, type.IsEnum ? typeof(string) : type);
                column.Caption = GetDisplayName(property) ?? property.Name;
            }

            IEnumerable<T> items = collection ?? (IReadOnlyList<T>)Array.Empty<T>();
            if (exportNumber.HasValue)
            {
                items = items.Take(exportNumber.Value);
            }

            foreach (var item in items)
            {
                if (item == null)
                {
                    continue;
                }

                var row = table.NewRow();
                for (var i = 0; i < properties.Count; i++)
                {
                    var value = properties[i].GetValue(item);
                    row[i] = value == null ? DBNull.Value : value is Enum ? value.ToString() : value;
                }

                table.Rows.Add(row);
            }

            return table;
        }

        /// <summary>
        /// 将 DataTable 转换为 DTO 集合：列按属性名或 Display 名称对应属性，文本转换为属性类型；空单元格保留默认值
        /// </summary>
        /// <typeparam name="T">DTO 类型</typeparam>
        /// <param name="table">DataTable</param>
        /// <returns>DTO 集合</returns>
        public List<T> ConvertDataTableToDtoList<T>(DataTable table)
        {
            var result = new List<T>();
            if (table == null)
            {
                return result;
            }

            var properties = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanWrite && p.GetIndexParameters().Length == 0 && IsSimpleType(p.PropertyType))
                .ToList();
            var map = new List<(DataColumn Column, PropertyInfo Property)>();
            foreach (DataColumn column in table.Columns)
            {
                var property = properties.FirstOrDefault(p => string.Equals(p.Name, column.ColumnName, StringComparison.OrdinalIgnoreCase))
                    ?? properties.FirstOrDefault(p => string.Equals(GetDisplayName(p), column.ColumnName, StringComparison.Ordinal));
                if (property != null)
                {
                    map.Add((column, property));
                }
            }

            for (var r = 0; r < table.Rows.Count; r++)
            {
                var row = table.Rows[r];
                if (row.RowState == DataRowState.Deleted)
                {
                    continue;
                }

                // 装箱后赋值，值类型的 T 也能写入属性
                var item = Activator.CreateInstance(typeof(T));
                foreach (var (column, property) in map)
                {
                    try
                    {
                        var value = ConvertValue(row[column], property.PropertyType);
                        if (value != null)
                        {
                            property.SetValue(item, value);
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new UserFriendlyException($"第{r + 1}行“{column.ColumnName}”的值“{row[column]}”无法转换为{property.PropertyType.Name}：{ex.Message}");
                    }
                }

                result.Add((T)item);
            }

            return result;
        }

        #endregion

        #region 导出

        /// <summary>
        /// 将 DataTable 导出为 Excel（.xlsx）
        /// </summary>
        /// <param name="filePath">保存路径；"MemoryStream" 时只返回内存流</param>
        /// <param name="table">数据</param>
        /// <param name="sheetName">工作表名</param>
        /// <param name="isColumnWritten">是否写入列名行（列名为 ColumnName）</param>
        /// <param name="isCaptionWritten">是否写入列标题行（列标题为 Caption），优先于 isColumnWritten</param>
        /// <param name="mergeHeaders">合并表头，写在列标题行上方</param>
        /// <param name="bigTitle">大标题，写在第一行并跨所有列合并</param>
        /// <returns>工作簿内存流（位置为0）</returns>
        public async Task<MemoryStream> DataTableToExcelAsync(string filePath, DataTable table, string sheetName,
            bool isColumnWritten = true, bool isCaptionWritten = false, List<MergeHeaderInfo> mergeHeaders = null,
            string bigTitle = null)
        {
            if (table == null)
            {
                throw new UserFriendlyException("导出数据不能为空");
            }

            using var workbook = new XSSFWorkbook();
            var sheet = workbook.CreateSheet(string.IsNullOrWhiteSpace(sheetName) ? "Sheet1" : WorkbookUtil.CreateSafeSheetName(sheetName));
            var titleStyle = CreateBoldStyle(workbook, 16);
            var headerStyle = CreateBoldStyle(workbook, 11);
            var columnCount = table.Columns.Count;
            var rowIndex = 0;

            if (!string.IsNullOrWhiteSpace(bigTitle))
            {
                var cell = sheet.CreateRow(rowIndex).CreateCell(0);
                cell.SetCellValue(bigTitle);
                cell.CellStyle = titleStyle;
                Merge(sheet, rowIndex, 0, columnCount - 1);
                rowIndex++;
            }

            if (mergeHeaders != null && mergeHeaders.Count > 0)
            {
                var headerRow = sheet.CreateRow(rowIndex);
                foreach (var header in mergeHeaders)
                {
                    if (header.StartColumn < 0 || header.EndColumn < header.StartColumn || header.EndColumn >= columnCount)
                    {
                        throw new UserFriendlyException($"合并表头“{header.Title}”的列范围 {header.StartColumn}-{header.EndColumn} 无效，共 {columnCount} 列");
                    }

                    var cell = headerRow.CreateCell(header.StartColumn);
                    cell.SetCellValue(header.Title);
                    cell.CellStyle = headerStyle;
                    Merge(sheet, rowIndex, header.StartColumn, header.EndColumn);
                }

                rowIndex++;
            }

            if (isColumnWritten || isCaptionWritten)
            {
                var headerRow = sheet.CreateRow(rowIndex);
                for (var i = 0; i < columnCount; i++)
                {
                    var column = table.Columns[i];
                    var cell = headerRow.CreateCell(i);
                    cell.SetCellValue(isCaptionWritten ? column.Caption : column.ColumnName);
                    cell.CellStyle = headerStyle;
                }

                rowIndex++;
            }

            WriteRows(workbook, sheet, table, rowIndex, 0);
            return await SaveAsync(workbook, filePath);
        }

        /// <summary>
        /// 同 DataTableToExcelAsync
        /// </summary>
        public Task<MemoryStream> DataTableToExcelV2Async(string filePath, DataTable table, string sheetName,
            bool isColumnWritten = true, bool isCaptionWritten = false, List<MergeHeaderInfo> mergeHeaders = null,
            string bigTitle = null)
        {
            return DataTableToExcelAsync(filePath, table, sheetName, isColumnWritten, isCaptionWritten, mergeHeaders, bigTitle);
        }

        /// <summary>
        /// 按模板导出：打开模板，把数据行（不含表头）从第 row 行、第 column 列（从1开始）起写入名为 sheetName 的工作表（没有时为第一个工作表）
        /// </summary>
        /// <param name="filePath">保存路径；"MemoryStream" 时只返回内存流</param>
        /// <param name="table">数据</param>
        /// <param name="sheetName">工作表名</param>
        /// <param name="templatePath">模板文件路径</param>
        /// <param name="row">起始行（从1开始）</param>
        /// <param name="column">起始列（从1开始）</param>
        /// <returns>工作簿内存流（位置为0）</returns>
        public async Task<MemoryStream> DataTableToExcelTemplateAsync(string filePath, DataTable table, string sheetName,
            string templatePath, int row, int column)
        {
            if (table == null)
            {
                throw new UserFriendlyException("导出数据不能为空");
            }

            if (string.IsNullOrWhiteSpace(templatePath) || !File.Exists(templatePath))
            {
                throw new UserFriendlyException($"模板文件不存在：{templatePath}");
            }

            if (row < 1 || column < 1)
            {
                throw new UserFriendlyException("起始行和起始列从1开始");
            }

            using var input = new MemoryStream(await File.ReadAllBytesAsync(templatePath));
            using var workbook = WorkbookFactory.Create(input);
            var sheet = (string.IsNullOrWhiteSpace(sheetName) ? null : workbook.GetSheet(sheetName)) ?? workbook.GetSheetAt(0);
            WriteRows(workbook, sheet, table, row - 1, column - 1);
            // 模板中的公式在打开时重新计算
            sheet.ForceFormulaRecalculation = true;
            return await SaveAsync(workbook, filePath);
        }

        /// <summary>
        /// 同 DataTableToExcelTemplateAsync
        /// </summary>
        public Task<MemoryStream> DataTableToExcelTemplateV2Async(string filePath, DataTable table, string sheetName,
            string templatePath, int row, int column)
        {
            return DataTableToExcelTemplateAsync(filePath, table, sheetName, templatePath, row, column);
        }

        #endregion

        #region 导入

        /// <summary>
        /// 读取 Excel（.xlsx 或 .xls）第一个工作表：第一行为列名，之后每个非空行为一行数据（单元格文本）
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <returns>DataTable，所有列为字符串</returns>
        public async Task<DataTable> ExcelToDataTableAsync(string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath))
            {
                throw new UserFriendlyException($"文件不存在：{filePath}");
            }

            using var input = new MemoryStream(await File.ReadAllBytesAsync(filePath));
            using var workbook = WorkbookFactory.Create(input);
            var sheet = workbook.GetSheetAt(0);
            var table = new DataTable(sheet.SheetName);
            var headerRow = sheet.GetRow(sheet.FirstRowNum);
            if (headerRow == null)
            {
                return table;
            }

            var columns = new List<int>();
            for (int c = Math.Max((int)headerRow.FirstCellNum, 0); c < headerRow.LastCellNum; c++)
            {
                var name = GetCellText(headerRow.GetCell(c)).Trim();
                if (name.Length == 0)
                {
                    continue;
                }

                if (table.Columns.Contains(name))
                {
                    throw new UserFriendlyException($"表头“{name}”重复");
                }

                table.Columns.Add(name, typeof(string));
                columns.Add(c);
            }

            for (var r = sheet.FirstRowNum + 1; r <= sheet.LastRowNum; r++)
            {
                var row = sheet.GetRow(r);
                if (row == null)
                {
                    continue;
                }

                var values = columns.Select(c => (object)GetCellText(row.GetCell(c))).ToArray();
                if (values.All(v => string.IsNullOrWhiteSpace((string)v)))
                {
                    continue;
                }

                table.Rows.Add(values);
            }

            return table;
        }

        #endregion

        #region 私有方法

        private static bool IsSimpleType(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsEnum || SimpleTypes.Contains(type);
        }

        private static string GetDisplayName(PropertyInfo property)
        {
            return property.GetCustomAttribute<DisplayAttribute>()?.GetName()
                ?? property.GetCustomAttribute<DisplayNameAttribute>()?.DisplayName;
        }

        /// <summary>
        /// 单元格文本转换为属性类型；空值返回 null
        /// </summary>
        private static object ConvertValue(object value, Type propertyType)
        {
            if (value == null || value == DBNull.Value)
            {
                return null;
            }

            var type = Nullable.GetUnderlyingType(propertyType) ?? propertyType;
            if (type.IsInstanceOfType(value))
            {
                return value is string s && string.IsNullOrWhiteSpace(s) ? null : value;
            }

            var text = Convert.ToString(value, CultureInfo.InvariantCulture);
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }

            text = text.Trim();
            if (type == typeof(string))
            {
                return text;
            }

            if (type == typeof(Guid))
            {
                return Guid.Parse(text);
            }

            if (type.IsEnum)
            {
                return Enum.Parse(type, text, true);
            }

            if (type == typeof(bool))
            {
                return text switch
                {
                    "1" or "是" => true,
                    "0" or "否" => false,
                    _ => bool.Parse(text)
                };
            }

            if (type == typeof(DateTime))
            {
                return ParseDate(text);
            }

            if (type == typeof(DateOnly))
            {
                return DateOnly.FromDateTime(ParseDate(text));
            }

            if (type == typeof(double) || type == typeof(float))
            {
                return Convert.ChangeType(double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
            }

            return Convert.ChangeType(decimal.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
        }

        private static DateTime ParseDate(string text)
        {
            if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
            {
                return date;
            }

            return DateTime.ParseExact(DateHelper.ConvertStandardDate(text), "yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 单元格显示的文本：日期为 yyyy-MM-dd（有时间时加 HH:mm:ss），数字为不带千分位的数值，公式取缓存结果
        /// </summary>
        private static string GetCellText(ICell cell)
        {
            if (cell == null)
            {
                return string.Empty;
            }

            var type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
            switch (type)
            {
                case CellType.String:
                    return cell.StringCellValue ?? string.Empty;
                case CellType.Boolean:
                    return cell.BooleanCellValue.ToString();
                case CellType.Numeric:
                    if (DateUtil.IsCellDateFormatted(cell))
                    {
                        var date = DateUtil.GetJavaDate(cell.NumericCellValue);
                        return date.ToString(date.TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                    }

                    return cell.NumericCellValue.ToString(CultureInfo.InvariantCulture);
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// 从 firstRow、firstColumn（从0开始）起写入数据行；已有的行和单元格（模板）沿用其样式
        /// </summary>
        private static void WriteRows(IWorkbook workbook, ISheet sheet, DataTable table, int firstRow, int firstColumn)
        {
            var dateTimeStyle = CreateDateStyle(workbook, "yyyy-MM-dd HH:mm:ss");
            var dateStyle = CreateDateStyle(workbook, "yyyy-MM-dd");
            for (var r = 0; r < table.Rows.Count; r++)
            {
                var sheetRow = sheet.GetRow(firstRow + r) ?? sheet.CreateRow(firstRow + r);
                for (var c = 0; c < table.Columns.Count; c++)
                {
                    var value = table.Rows[r][c];
                    if (value == null || value == DBNull.Value)
                    {
                        continue;
                    }

                    var cell = sheetRow.GetCell(firstColumn + c) ?? sheetRow.CreateCell(firstColumn + c);
                    switch (value)
                    {
                        case string text:
                            cell.SetCellValue(text);
                            break;
                        case bool flag:
                            cell.SetCellValue(flag);
                            break;
                        // Excel 日期从1900年起，更早的日期（如 DateTime.MinValue）写为文本
                        case DateTime early when early.Year < 1900:
                            cell.SetCellValue(early.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
                            break;
                        case DateOnly earlyDate when earlyDate.Year < 1900:
                            cell.SetCellValue(earlyDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                            break;
                        case DateTime dateTime:
                            cell.SetCellValue(dateTime);
                            SetDateStyle(cell, dateTimeStyle);
                            break;
                        case DateOnly date:
                            cell.SetCellValue(date.ToDateTime(TimeOnly.MinValue));
                            SetDateStyle(cell, dateStyle);
                            break;
                        // Excel 数字只有15位有效数字，更长的整数（如雪花Id）写为文本
                        case long number when Math.Abs((decimal)number) > 999_999_999_999_999m:
                        case ulong bigNumber when bigNumber > 999_999_999_999_999ul:
                            cell.SetCellValue(Convert.ToString(value, CultureInfo.InvariantCulture));
                            break;
                        case byte or sbyte or short or ushort or int or uint or long or ulong or float or double or decimal:
                            cell.SetCellValue(Convert.ToDouble(value, CultureInfo.InvariantCulture));
                            break;
                        default:
                            cell.SetCellValue(Convert.ToString(value, CultureInfo.InvariantCulture));
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// 单元格没有日期格式时使用给定的日期样式（模板中已设日期格式的单元格保持不变）
        /// </summary>
        private static void SetDateStyle(ICell cell, ICellStyle style)
        {
            if (!DateUtil.IsADateFormat(cell.CellStyle.DataFormat, cell.CellStyle.GetDataFormatString()))
            {
                cell.CellStyle = style;
            }
        }

        private static ICellStyle CreateDateStyle(IWorkbook workbook, string format)
        {
            var style = workbook.CreateCellStyle();
            style.DataFormat = workbook.CreateDataFormat().GetFormat(format);
            return style;
        }

        private static ICellStyle CreateBoldStyle(IWorkbook workbook, short fontSize)
        {
            var font = workbook.CreateFont();
            font.IsBold = true;
            font.FontHeightInPoints = fontSize;
            var style = workbook.CreateCellStyle();
            style.SetFont(font);
            style.Alignment = HorizontalAlignment.Center;
            style.VerticalAlignment = VerticalAlignment.Center;
            return style;
        }

        private static void Merge(ISheet sheet, int row, int firstColumn, int lastColumn)
        {
            if (lastColumn > firstColumn)
            {
                sheet.AddMergedRegion(new CellRangeAddress(row, row, firstColumn, lastColumn));
            }
        }

        /// <summary>
        /// 工作簿写入内存流；filePath 不是 "MemoryStream" 时同时保存到磁盘（目录不存在时创建）
        /// </summary>
        private static async Task<MemoryStream> SaveAsync(IWorkbook workbook, string filePath)
        {
            var stream = new MemoryStream();
            workbook.Write(stream, true);
            stream.Position = 0;
            if (!string.IsNullOrWhiteSpace(filePath) && filePath != MemoryStreamPath)
            {
                var folder = Path.GetDirectoryName(Path.GetFullPath(filePath));
                if (!string.IsNullOrEmpty(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                await File.WriteAllBytesAsync(filePath, stream.ToArray());
            }

            return stream;
        }

        #endregion
    }
}
