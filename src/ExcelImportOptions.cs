using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Oblalix.Web.Foundation;

/// <summary>
/// 静态行类型导入选项。
/// 
/// 适用场景：Excel 列在编译期完全确定，业务以强类型 DTO
/// （继承 <see cref="IExcelImportRow"/>）形式承载每一行。
/// 
/// 列完全由运行时数据源决定的场景请使用 <see cref="DynamicImportOptions"/>。
/// </summary>
/// <typeparam name="TImportRow">导入行类型</typeparam>
public class ExcelImportOptions<TImportRow>
    where TImportRow : class, IExcelImportRow, new()
{
    /// <summary>
    /// 数据来源类型(用于错误消息)，如“项目”、"申请人"
    /// </summary>
    public string DisplayName { get; set; }

    /// <summary>
    /// 标头位置(从0开始)
    /// </summary>
    public int HeadRowIndex { get; set; }

    /// <summary>
    /// 数据起始位置(从0开始)
    /// </summary>
    public int StartRowIndex { get; set; }

    /// <summary>
    /// 是否跳过"示例/样例行"（模板中用于演示填写方式的固定样例行，不能进库）
    /// 
    /// 与 <see cref="ExampleRowPrefixes"/> 配套使用。
    /// </summary>
    public bool SkipExampleRows { get; set; }

    /// <summary>
    /// 样例行 A 列的开头前缀集合。命中前缀则视为样例行跳过。
    /// </summary>
    public List<string> ExampleRowPrefixes { get; set; }

    /// <summary>
    /// 错误行聚合器（与 <see cref="ValidationFailurePolicy"/> 配套使用）
    /// </summary>
    public List<ExcelImportRowError> ErrorSink { get; set; }

    /// <summary>
    /// 校验失败策略。<see cref="ValidationFailurePolicy.FailFast"/>：
    /// 遇到首行错误即抛异常终止；<see cref="ValidationFailurePolicy.CollectAll"/>：
    /// 收集全部错误行，一次性反馈给调用方，方便用户一次性修正所有问题。
    /// </summary>
    public ValidationFailurePolicy ValidationFailurePolicy { get; set; }

    /// <summary>
    /// 行级校验回调（参数为导入行与行号）。
    /// </summary>
    public Func<TImportRow, int, Task<List<string>>> ValidateRowAsync { get; set; }

    /// <summary>
    /// 批量校验回调（一次性批量校验多行数据，同时提供被校验行的行号）。
    /// 返回的每个 <see cref="ExcelImportRowError"/> 表示一行业务错误。
    /// </summary>
    public Func<List<TImportRow>, List<int>, Task<List<ExcelImportRowError>>> ValidateBatchAsync { get; set; }

    /// <summary>
    /// 入库回调，接受已通过校验的行集合，返回实际入库行数（>= 0）。
    /// 行集合按 <see cref="PersistBatchSize"/> 切分。
    /// </summary>
    public Func<List<TImportRow>, Task<int>> PersistAsync { get; set; }

    /// <summary>
    /// 进度回调。
    /// </summary>
    public IProgress<ExcelImportProgress> Progress { get; set; }

    /// <summary>
    /// 取消令牌。
    /// </summary>
    public CancellationToken CancellationToken { get; set; }

    /// <summary>
    /// 批量入库的单批行数。
    /// 通过校验并需入库的行按此大小切分批次后逐批调用 <see cref="PersistAsync"/>。
    /// </summary>
    public int PersistBatchSize { get; set; }
}
