using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Oblalix.Web.Foundation;

/// <summary>
/// 动态表头（非导入行 DTO 模式）导入选项。
/// 
/// 适用场景：表头由运行时数据源决定，
/// 无法在编译期确定列集合 —— 此时定义一个继承 <see cref="IExcelImportRow"/> 的强类型 DTO
/// 是不可能/失控的，应走本路径。
/// 
/// 与强类型路径 <see cref="ExcelImportOptions{TImportRow}"/> 的差别（仅在于列从哪里来）：
/// 行数据是 <see cref="ExcelDynamicRow"/>（列字典 + 行号），而非编译期 DTO；
/// 列由 <see cref="Columns"/> 登记，必填性由 <see cref="ExcelDynamicColumn.Required"/> 表示。
/// </summary>
public class DynamicImportOptions
{
    /// <summary>
    /// 表头行位置索引（>=0，通常为 0 表示第 1 行）。
    /// </summary>
    public int HeadRowIndex { get; set; }

    /// <summary>
    /// 数据来源描述（用于错误信息）
    /// </summary>
    public string DisplayName { get; set; } = "数据";

    /// <summary>
    /// 动态列定义（运行时决定）
    /// </summary>
    public IReadOnlyList<ExcelDynamicColumn> Columns { get; set; } = Array.Empty<ExcelDynamicColumn>();

    /// <summary>
    /// 自定义"行跳过"判定。
    /// - 返回 true → 跳过本行（不进入校验与入库）
    /// 典型用例：跳过示例行（如"请填写此行"）。
    /// </summary>
    public Func<ExcelDynamicRow, bool> ShouldSkipRow { get; set; }

    /// <summary>
    /// 调用方预先判断的"未知列名"集合。
    /// 每一个未在标签/别名中识别的表头都视为用户写错的标签，
    /// 调用方在登记表头时将其放入本集合。
    /// </summary>
    public List<string> UnknownHeaders { get; set; }

    /// <summary>
    /// 表头级校验回调。
    /// <para>
    /// 调用方可在此对表头进行上下文相关的特殊校验 —— 典型用例是
    /// "上下级依赖列的有无"等强依赖判定。
    /// </para>
    /// <para>
    /// 只读参数 = 实际命中列标签的列表。
    ///
    /// 校验失败应抛出业务异常（如 <see cref="Volo.Abp.UserFriendlyException"/>）。
    /// </para>
    /// </summary>
    public Func<IReadOnlyList<string>, Task> ValidateHeadersAsync { get; set; }

    /// <summary>
    /// 行级校验回调。返回值约定：返回非空 List，<see cref="List{T}.Count"/> > 0 表示本行有错，
    /// 导入将依据 <see cref="ValidationFailurePolicy"/> 决定是失败还是跳过。同时此处可以使用动态行字典（Dictionary）.Values取得用户上传的行列数据，进行动态的校验
    /// </summary>
    public Func<ExcelDynamicRow, Task<List<string>>> ValidateRowAsync { get; set; }

    /// <summary>
    /// 批量校验回调。返回的每个 <see cref="ExcelImportRowError"/> 表示一行业务错误。
    /// </summary>
    public Func<List<ExcelDynamicRow>, Task<List<ExcelImportRowError>>> ValidateBatchAsync { get; set; }
    /// <summary>
    /// 入库回调，接受已通过校验的行集合，返回实际入库行数（>= 0）。
    /// 行集合按 <see cref="PersistBatchSize"/> 切分。
    /// </summary>
    public Func<List<ExcelDynamicRow>, Task<int>> PersistAsync { get; set; }

    /// <summary>
    /// 校验失败策略：
    /// <see cref="ValidationFailurePolicy.FailFast"/>：遇到首行错误即抛异常；
    /// <see cref="ValidationFailurePolicy.CollectAll"/>：收集全部错误行一次性反馈，并在最后整体回滚（不入库）。
    /// </summary>
    public ValidationFailurePolicy ValidationFailurePolicy { get; set; }

    /// <summary>
    /// 错误行汇集（CollectAll 模式必须提供）
    /// </summary>
    public List<ExcelImportRowError> ErrorSink { get; set; }

    /// <summary>
    /// 进度回调（与强类型路径的 <see cref="ExcelImportOptions{TImportRow}.Progress"/> / <see cref="ExcelImportProgress"/> 类型对齐，UI 可统一订阅）。
    /// </summary>
    public IProgress<ExcelImportProgress> Progress { get; set; }

    /// <summary>
    /// 取消令牌
    /// </summary>
    public CancellationToken CancellationToken { get; set; }

    /// <summary>
    /// 批量入库的单批行数。
    /// 通过校验并需入库的行按此大小切分批次后逐批调用 <see cref="PersistAsync"/>。
    /// </summary>
    public int PersistBatchSize { get; set; }
}
