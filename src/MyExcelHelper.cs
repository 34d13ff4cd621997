/*
 * Appends an error-reason column to the first sheet of an Excel workbook supplied as bytes and
 * returns the rewritten workbook as new bytes. AddErrorMessage loads the workbook with NPOI, puts
 * the column caption after the last header cell, and then writes the messages into consecutive
 * data rows.
 */
using DocumentFormat.OpenXml.Drawing;
using Microsoft.Extensions.Logging;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Volo.Abp;

namespace Oblalix.Web.Foundation
{
    /// <summary>
    /// Excel 帮助类，基于 NPOI 封装
    /// </summary>
    public class MyExcelHelper
    {
        /// <summary>
        /// 单例
        /// </summary>
        public static readonly MyExcelHelper Instance = new MyExcelHelper();

        /// <summary>
        /// 在Excel工作簿的表头行末尾新增“错误原因”列，并为每一行的已解析数据写入对应的错误信息。
        /// </summary>
        /// <param name="workbookBytes">表示Excel工作簿的字节数组。</param>
        /// <param name="errorMessages">描述由于各种原因而导致的错误数据的字符串集合。</param>
        /// <param name="headRowIndex">表头行的从0开始的索引，默认为0。</param>
        /// <param name="startRowIndex">数据行的起始索引，默认为1。</param>
        /// <returns>更新后的表示Excel工作簿的字节数组。</returns>
        public virtual byte[] AddErrorMessage(byte[] workbookBytes, IEnumerable<string> errorMessages, int headRowIndex = 0, int startRowIndex = 1)
        {
            if (workbookBytes == null)
            {
                throw new UserFriendlyException("导入原数据不能为空!");
            }

            if (errorMessages == null)
            {
                throw new UserFriendlyException("错误提示不能为空!");
            }

            using var memoryStream = new System.IO.MemoryStream(workbookBytes);

            // 使用WorkbookFactory来处理Excel文件
            IWorkbook workbook = WorkbookFactory.Create(memoryStream);
            // Only the first sheet is read or changed; any other sheets are written back
            // unchanged.
            var sheet = workbook.GetSheetAt(0);

            if (sheet == null)
            {
                throw new UserFriendlyException("Excel工作表不存在。");
            }

            var headerRow = sheet.GetRow(headRowIndex);
            if (headerRow == null)
            {
                throw new UserFriendlyException($"Excel表头行(headRowIndex={headRowIndex})不存在。");
            }

            // LastCellNum is one past the last header cell, so headers in columns A–C give 3 and
            // the new column becomes D.
            int lastColumnIndex = headerRow.LastCellNum;

            // 新增“错误原因”列
            var newCell = headerRow.CreateCell(lastColumnIndex, CellType.String);
            newCell.SetCellValue("错误原因");

            var messages = errorMessages.ToList();
            for (int index = 0; index < messages.Count; index++)
            {
                // Messages are matched to rows by position: with startRowIndex 1, the third
                // message (index 2) lands in row 3.
                int currentRowIndex = startRowIndex + index;
                var dataRow = sheet.GetRow(currentRowIndex);
                if (dataRow == null)
                {
                    // Rows missing from the sheet are created, so a message is still written when
                    // there are more messages than data rows.
                    dataRow = sheet.CreateRow(currentRowIndex);
                }

                // CreateCell replaces any cell already in that column, so an earlier value there
                // is overwritten.
                var errorCell = dataRow.CreateCell(lastColumnIndex, CellType.String);
                // A null message is written as an empty string.
                errorCell.SetCellValue(messages[index] ?? string.Empty);
            }

            using var outputStream = new System.IO.MemoryStream();
            workbook.Write(outputStream, true);

            return outputStream.ToArray();
        }
    }
}
