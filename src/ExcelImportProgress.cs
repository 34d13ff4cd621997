using System;

namespace Oblalix.Web.Foundation
{
    /// <summary>
    /// 导入进度快照（通过 <see cref="IProgress{T}"/> 向调用方推送）。
    /// </summary>
    public sealed record ExcelImportProgress(ExcelImportStage Stage, int ProcessedRows, int TotalRows, int SuccessCount, int FailureCount, string Message = null);
}
