namespace Oblalix.Web.Foundation
{
    /// <summary>
    /// 行级校验失败条目
    /// </summary>
    /// <param name="RowNo">Excel 物理行号（与 <see cref="IExcelImportRow.RowNo"/> 同义，1 起步）</param>
    /// <param name="Message">失败原因（已本地化）</param>
    public sealed record ExcelImportRowError(int RowNo, string Message)
    {
        // 返回"第 N 行：原因"风格的字符串，便于直接拼接到错误提示中
        public override string ToString() => $"第 {RowNo} 行：{Message}";
    }
}
