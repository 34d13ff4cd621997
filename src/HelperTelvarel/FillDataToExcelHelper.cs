/*
 * Fills an existing Excel template with rows built from objects. The template stream is buffered
 * into memory and opened with NPOI, each matching sheet is filled, and the workbook is written to
 * a new MemoryStream. Columns are matched by comparing header cell text with the Display names of
 * the first object's properties, with whitespace removed from both. Rows from the start row down
 * are shifted to make room, and an optional template row supplies row height, row style and each
 * cell's style and type. The static FillAsync overloads forward to the shared Instance.
 */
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

public class FillDataToExcelHelper
{
	/// <summary>
	/// Settings for one sheet; a single entry with a blank SheetName targets the workbook's active
	/// sheet.
	/// </summary>
	public class SheetFillDataInfo
	{
		public string SheetName { get; set; }

		public short HeadRowIndex { get; set; }

		/// <summary>
		/// Optional template row whose formatting is copied; when set it must be greater than zero
		/// and at most LastRowNum.
		/// </summary>
		public short? SrcRowIndex { get; set; }

		public short StartRowIndex { get; set; }

		public object[] FillDatas { get; set; }

		/// <summary>
		/// A property for which this returns true is left unmapped (see the negation in
		/// FillDataToSheet), so its column stays empty.
		/// </summary>
		public Func<PropertyInfo, bool> PropertyFilter { get; set; }
	}

	/// <summary>
	/// One header column: its index, its header cell, the matching template cell and the bound
	/// property, if any.
	/// </summary>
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
	/// Single-sheet form: SheetName stays null, so the active sheet is filled, and data starts
	/// right below the header (headRowIndex 0 gives StartRowIndex 1).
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
		// Copies into memory with a 1 MiB buffer and rewinds, so the workbook factory reads a
		// seekable stream from position 0.
		await srcStream.CopyToAsync(srcMemoryStream, 1048576);
		srcMemoryStream.Seek(0L, SeekOrigin.Begin);
		IWorkbook workbook = NPOI.SS.UserModel.WorkbookFactory.Create(srcMemoryStream);
		FillDataToWorkbook(workbook, sheetFillDataInfos);
		MemoryStream memoryStream = new MemoryStream();
		workbook.Write(memoryStream, true);
		return memoryStream;
	}

	protected virtual void FillDataToWorkbook(IWorkbook workbook, SheetFillDataInfo[] sheetFillDataInfos)
	{
		if (sheetFillDataInfos == null || !sheetFillDataInfos.Any())
		{
			return;
		}
		Dictionary<string, SheetFillDataInfo> sheetFillDataInfoByName;
		if (sheetFillDataInfos.Length == 1 && string.IsNullOrWhiteSpace(sheetFillDataInfos[0].SheetName))
		{
			string sheetName = workbook.GetSheetName(workbook.ActiveSheetIndex);
			sheetFillDataInfoByName = new Dictionary<string, SheetFillDataInfo>
			{
				[sheetName] = sheetFillDataInfos[0]
			};
		}
		else
		{
			// ToDictionary throws if two entries share a SheetName or if a name is null, so with
			// several entries each needs a distinct name.
			sheetFillDataInfoByName = sheetFillDataInfos.ToDictionary((SheetFillDataInfo x) => x.SheetName);
		}
		// Sheets without a matching entry stay untouched, and entries naming no existing sheet are
		// ignored.
		for (int i = 0; i < workbook.NumberOfSheets; i++)
		{
			ISheet sheet = workbook.GetSheetAt(i);
			if (sheetFillDataInfoByName.TryGetValue(sheet.SheetName, out var sheetFillDataInfo))
			{
				FillDataToSheet(sheet, sheetFillDataInfo);
			}
		}
	}

	protected virtual void FillDataToSheet(ISheet targetSheet, SheetFillDataInfo sheetFillDataInfo)
	{
		if (sheetFillDataInfo.HeadRowIndex < 0 || sheetFillDataInfo.HeadRowIndex > targetSheet.LastRowNum)
		{
			throw new ArgumentOutOfRangeException("HeadRowIndex");
		}
		short? srcRowIndex = sheetFillDataInfo.SrcRowIndex;
		if (srcRowIndex.HasValue && (srcRowIndex.Value <= 0 || srcRowIndex.Value > targetSheet.LastRowNum))
		{
			throw new ArgumentOutOfRangeException("SrcRowIndex");
		}
		// The data row must come after the header and already exist: a header at 0 on a sheet
		// whose LastRowNum is 0 gives start 1 > 0, which throws, so the template needs at least
		// one row below the header.
		if (sheetFillDataInfo.StartRowIndex <= 0 || sheetFillDataInfo.StartRowIndex <= sheetFillDataInfo.HeadRowIndex || sheetFillDataInfo.StartRowIndex > targetSheet.LastRowNum)
		{
			throw new ArgumentOutOfRangeException("StartRowIndex");
		}
		// Checked only after validation, so empty data still throws on bad indexes but otherwise
		// leaves the sheet unchanged.
		if (sheetFillDataInfo.FillDatas == null || !sheetFillDataInfo.FillDatas.Any())
		{
			return;
		}
		// Properties are read from the first element's type only; later elements go through the
		// same PropertyInfo objects, so they must be of that type.
		PropertyInfo[] properties = sheetFillDataInfo.FillDatas[0].GetType().GetProperties(PropertyBindFlags);
		Dictionary<string, PropertyInfo> propertyByHeadName = new Dictionary<string, PropertyInfo>();
		foreach (PropertyInfo propertyInfo in properties)
		{
			if (propertyInfo.GetCustomAttribute(typeof(DisplayAttribute)) is DisplayAttribute displayAttribute)
			{
				string standardHeadName = GetStandardHeadName(displayAttribute.Name);
				// Properties without a Display name are never mapped, and when two share a name
				// the first one found wins.
				if (!string.IsNullOrEmpty(standardHeadName) && !propertyByHeadName.ContainsKey(standardHeadName))
				{
					propertyByHeadName.Add(standardHeadName, propertyInfo);
				}
			}
		}
		IRow headRow = targetSheet.GetRow(sheetFillDataInfo.HeadRowIndex);
		IRow srcRow = ((!srcRowIndex.HasValue) ? null : targetSheet.GetRow(srcRowIndex.Value));
		// LastCellNum is one past the last cell, so the loop visits each header position, and gaps
		// with no cell are skipped.
		List<ColFillDataInfo> colFillDataInfoList = new List<ColFillDataInfo>(headRow.LastCellNum - headRow.FirstCellNum);
		for (short colIndex = headRow.FirstCellNum; colIndex < headRow.LastCellNum; colIndex++)
		{
			ICell cell = headRow.GetCell(colIndex);
			if (cell == null)
			{
				continue;
			}
			ColFillDataInfo colFillDataInfo = new ColFillDataInfo
			{
				Index = colIndex,
				Head = cell
			};
			if (srcRow != null)
			{
				colFillDataInfo.Src = srcRow.GetCell(colIndex);
			}
			string headName = GetStandardHeadName(cell.StringCellValue);
			// Headers with no matching property are still listed, so their cells are created and
			// styled but left empty.
			if (propertyByHeadName.TryGetValue(headName, out var property) && (sheetFillDataInfo.PropertyFilter == null || !sheetFillDataInfo.PropertyFilter(property)))
			{
				colFillDataInfo.PropertyInfo = property;
			}
			colFillDataInfoList.Add(colFillDataInfo);
		}
		if (sheetFillDataInfo.FillDatas.Length != 0)
		{
			// Pushes existing rows down by the number of objects: with start 1 and 3 objects, old
			// rows 1.. move to 4.., and rows 1 to 3 are written next.
			targetSheet.ShiftRows(sheetFillDataInfo.StartRowIndex, targetSheet.LastRowNum, sheetFillDataInfo.FillDatas.Length, copyRowHeight: true, resetOriginalRowHeight: false);
		}
		ColFillDataInfo[] colFillDataInfos = colFillDataInfoList.ToArray();
		short rowIndex = sheetFillDataInfo.StartRowIndex;
		foreach (object fillData in sheetFillDataInfo.FillDatas)
		{
			IRow targetRow = targetSheet.CreateRow(rowIndex);
			if (srcRow != null)
			{
				targetRow.Height = srcRow.Height;
				targetRow.RowStyle = srcRow.RowStyle;
			}
			FillDataToRow(targetRow, colFillDataInfos, fillData);
			rowIndex++;
		}
	}

	protected virtual void FillDataToRow(IRow targetRow, ColFillDataInfo[] colFillDataInfos, object fillData)
	{
		foreach (ColFillDataInfo colFillDataInfo in colFillDataInfos)
		{
			// A cell is created for every listed column, so styling from the template row applies
			// even to unmapped columns.
			ICell cell = targetRow.CreateCell(colFillDataInfo.Index);
			if (colFillDataInfo.Src != null)
			{
				cell.CellStyle = colFillDataInfo.Src.CellStyle;
				cell.SetCellType(colFillDataInfo.Src.CellType);
			}
			if (colFillDataInfo.PropertyInfo != null)
			{
				// Values are written as text through ToString; a null property value passes null.
				cell.SetCellValue(colFillDataInfo.PropertyInfo.GetValue(fillData)?.ToString());
			}
		}
	}

	protected string GetStandardHeadName(string name)
	{
		// Removes all whitespace, so a header "Menu\nName" matches the Display name "MenuName";
		// null is returned as is.
		return (name != null) ? Regex.Replace(name, "[\r\n\t\\s]", string.Empty) : name;
	}
}
