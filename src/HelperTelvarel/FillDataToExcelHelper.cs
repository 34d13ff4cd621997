using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using NPOI.SS.UserModel;

namespace Oblalix.Web.Foundation.HelperTelvarel;

/// <summary>
/// Fills the sheets of an Excel template with rows of objects, matching header cells to Display
/// names.
/// </summary>
public class FillDataToExcelHelper
{
	public class SheetFillDataInfo
	{
		public string SheetName { get; set; }

		public short HeadRowIndex { get; set; }

		/// <summary>
		/// An optional row whose cell styles and height are copied to each generated row.
		/// </summary>
		public short? SrcRowIndex { get; set; }

		public short StartRowIndex { get; set; }

		public object[] FillDatas { get; set; }

		/// <summary>
		/// Returning true excludes the property, leaving that column empty.
		/// </summary>
		public Func<PropertyInfo, bool> PropertyFilter { get; set; }
	}

	protected class ColFillDataInfo
	{
		public short Index { get; set; }

		public ICell Head { get; set; }

		public ICell Src { get; set; }

		public PropertyInfo PropertyInfo { get; set; }
	}

	protected static readonly BindingFlags PropertyBindFlags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.GetProperty;

	public static readonly FillDataToExcelHelper Instance = new FillDataToExcelHelper();

	public static Task<Stream> FillAsync(Stream srcStream, object[] fillDatas, short headRowIndex = 0, Func<PropertyInfo, bool> propertyFilter = null)
	{
		return Instance.FillDataAsync(srcStream, fillDatas, headRowIndex, propertyFilter);
	}

	public static Task<Stream> FillAsync(Stream srcStream, params SheetFillDataInfo[] sheetFillDataInfos)
	{
		return Instance.FillDataAsync(srcStream, sheetFillDataInfos);
	}

	/// <summary>
	/// The data starts on the row right below the header, e.g. header 0 gives start row 1.
	/// </summary>
	public Task<Stream> FillDataAsync(Stream srcStream, object[] fillDatas, short headRowIndex = 0, Func<PropertyInfo, bool> propertyFilter = null)
	{
		return FillDataAsync(srcStream, new SheetFillDataInfo
		{
			HeadRowIndex = headRowIndex,
			StartRowIndex = (short)(headRowIndex + 1),
			FillDatas = fillDatas,
			PropertyFilter = propertyFilter
		});
	}

	public async Task<Stream> FillDataAsync(Stream srcStream, params SheetFillDataInfo[] sheetFillDataInfos)
	{
		MemoryStream srcMemoryStream = new MemoryStream();
		// The template is copied into memory, so the caller keeps ownership of srcStream and its
		// position moves to the end.
		await srcStream.CopyToAsync(srcMemoryStream, 1048576);
		srcMemoryStream.Seek(0L, SeekOrigin.Begin);
		IWorkbook workbook = NPOI.SS.UserModel.WorkbookFactory.Create(srcMemoryStream);
		FillDataToWorkbook(workbook, sheetFillDataInfos);
		MemoryStream memoryStream = new MemoryStream();
		// The result stream is positioned at its end; callers must seek to 0 before reading it.
		workbook.Write(memoryStream, true);
		return memoryStream;
	}

	protected virtual void FillDataToWorkbook(IWorkbook workbook, SheetFillDataInfo[] sheetFillDataInfos)
	{
		if (sheetFillDataInfos == null || !sheetFillDataInfos.Any())
		{
			return;
		}
		Dictionary<string, SheetFillDataInfo> dictionary;
		// A single entry with no sheet name fills whichever sheet is active in the template.
		if (sheetFillDataInfos.Length == 1 && string.IsNullOrWhiteSpace(sheetFillDataInfos[0].SheetName))
		{
			string sheetName = workbook.GetSheetName(workbook.ActiveSheetIndex);
			dictionary = new Dictionary<string, SheetFillDataInfo>
			{
				[sheetName] = sheetFillDataInfos[0]
			};
		}
		else
		{
			// Every entry needs a distinct, non-null sheet name here, or ToDictionary throws.
			dictionary = sheetFillDataInfos.ToDictionary((SheetFillDataInfo x) => x.SheetName);
		}
		for (int i = 0; i < workbook.NumberOfSheets; i++)
		{
			ISheet sheetAt = workbook.GetSheetAt(i);
			if (dictionary.TryGetValue(sheetAt.SheetName, out var value))
			{
				FillDataToSheet(sheetAt, value);
			}
		}
	}

	protected virtual void FillDataToSheet(ISheet targetSheet, SheetFillDataInfo sheetFillDataInfo)
	{
		if (sheetFillDataInfo.HeadRowIndex < 0 || sheetFillDataInfo.HeadRowIndex > targetSheet.LastRowNum)
		{
			throw new ArgumentOutOfRangeException("HeadRowIndex");
		}
		short? num = sheetFillDataInfo.SrcRowIndex;
		if (num.HasValue && (num.Value <= 0 || num.Value > targetSheet.LastRowNum))
		{
			throw new ArgumentOutOfRangeException("SrcRowIndex");
		}
		// StartRowIndex must point at an existing row below the header, so the template needs at
		// least one row after it.
		if (sheetFillDataInfo.StartRowIndex <= 0 || sheetFillDataInfo.StartRowIndex <= sheetFillDataInfo.HeadRowIndex || sheetFillDataInfo.StartRowIndex > targetSheet.LastRowNum)
		{
			throw new ArgumentOutOfRangeException("StartRowIndex");
		}
		if (sheetFillDataInfo.FillDatas == null || !sheetFillDataInfo.FillDatas.Any())
		{
			return;
		}
		// Columns map to the properties of the first item's runtime type, so all items should
		// share that type.
		PropertyInfo[] properties = sheetFillDataInfo.FillDatas[0].GetType().GetProperties(PropertyBindFlags);
		Dictionary<string, PropertyInfo> dictionary = new Dictionary<string, PropertyInfo>();
		PropertyInfo[] array = properties;
		foreach (PropertyInfo propertyInfo in array)
		{
			if (propertyInfo.GetCustomAttribute(typeof(DisplayAttribute)) is DisplayAttribute displayAttribute)
			{
				string standardHeadName = GetStandardHeadName(displayAttribute.Name);
				// The first property with a given normalised name wins.
				if (!string.IsNullOrEmpty(standardHeadName) && !dictionary.ContainsKey(standardHeadName))
				{
					dictionary.Add(standardHeadName, propertyInfo);
				}
			}
		}
		IRow row = targetSheet.GetRow(sheetFillDataInfo.HeadRowIndex);
		num = sheetFillDataInfo.SrcRowIndex;
		IRow row2 = ((!num.HasValue) ? null : targetSheet.GetRow(sheetFillDataInfo.SrcRowIndex.Value));
		List<ColFillDataInfo> list = new List<ColFillDataInfo>(row.LastCellNum - row.FirstCellNum);
		for (short num2 = row.FirstCellNum; num2 < row.LastCellNum; num2++)
		{
			ICell cell = row.GetCell(num2);
			if (cell == null)
			{
				continue;
			}
			ColFillDataInfo colFillDataInfo = new ColFillDataInfo
			{
				Index = num2,
				Head = cell
			};
			if (row2 != null)
			{
				colFillDataInfo.Src = row2.GetCell(num2);
			}
			// Throws when a header cell is not a text cell.
			string standardHeadName2 = GetStandardHeadName(cell.StringCellValue);
			if (dictionary.TryGetValue(standardHeadName2, out var value) && (sheetFillDataInfo.PropertyFilter == null || !sheetFillDataInfo.PropertyFilter(value)))
			{
				colFillDataInfo.PropertyInfo = value;
			}
			list.Add(colFillDataInfo);
		}
		if (sheetFillDataInfo.FillDatas.Length != 0)
		{
			// Pushes the existing rows from the start row down by the item count, e.g. 3 items
			// move row 2 to row 5.
			targetSheet.ShiftRows(sheetFillDataInfo.StartRowIndex, targetSheet.LastRowNum, sheetFillDataInfo.FillDatas.Length, copyRowHeight: true, resetOriginalRowHeight: false);
		}
		ColFillDataInfo[] colFillDataInfos = list.ToArray();
		short num3 = sheetFillDataInfo.StartRowIndex;
		object[] fillDatas = sheetFillDataInfo.FillDatas;
		foreach (object fillData in fillDatas)
		{
			IRow row3 = targetSheet.CreateRow(num3);
			if (row2 != null)
			{
				row3.Height = row2.Height;
				row3.RowStyle = row2.RowStyle;
			}
			FillDataToRow(row3, colFillDataInfos, fillData);
			num3++;
		}
	}

	protected virtual void FillDataToRow(IRow targetRow, ColFillDataInfo[] colFillDataInfos, object fillData)
	{
		ColFillDataInfo[] array = colFillDataInfos;
		foreach (ColFillDataInfo colFillDataInfo in array)
		{
			ICell cell = targetRow.CreateCell(colFillDataInfo.Index);
			if (colFillDataInfo.Src != null)
			{
				cell.CellStyle = colFillDataInfo.Src.CellStyle;
				cell.SetCellType(colFillDataInfo.Src.CellType);
			}
			if (colFillDataInfo.PropertyInfo != null)
			{
				// Every value is written as text; null values leave the cell blank.
				cell.SetCellValue(colFillDataInfo.PropertyInfo.GetValue(fillData)?.ToString());
			}
		}
	}

	/// <summary>
	/// Removes all whitespace, so "Full\nName" and "Full Name" both match "FullName".
	/// </summary>
	protected string GetStandardHeadName(string name)
	{
		return (name != null) ? Regex.Replace(name, "[\r\n\t\\s]", string.Empty) : name;
	}
}
