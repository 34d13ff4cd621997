using System;
using System.Collections.Generic;

namespace Oblalix.Web.Foundation
{
    /// <summary>
    /// 动态列定义（非导入行 DTO 模式）。
    /// 
    /// 使用场景：表头由运行时数据源决定，
    /// 无法在编译期确定列集合 —— 此时定义一个继承 <see cref="IExcelImportRow"/> 的
    /// 强类型 DTO 几乎不可能。
    /// 
    /// 该类连同 <see cref="ExcelDynamicRow"/> 与 <see cref="DynamicImportOptions"/>
    /// 一起描述动态导入的列与行。
    /// </summary>
    public class ExcelDynamicColumn
    {
        /// <summary>
        /// 标准表头（校验的范本，建议写业务语义名）
        /// </summary>
        public string Header { get; set; } = string.Empty;

        /// <summary>
        /// 别名（与 Header 都视为同一列）
        /// </summary>
        public List<string> Aliases { get; set; } = new List<string>();

        /// <summary>
        /// 是否必填
        /// </summary>
        public bool Required { get; set; }

        /// <summary>
        /// 可选：列的稳定 key。
        /// <para>
        /// 配置驱动场景登记列时，应将 <see cref="FieldKey"/> 设为配置中的稳定业务定位字段
        /// （如候选人 ID、指标编码），并将 <see cref="Header"/> 设为展示用的列标题。
        /// </para>
        /// 行字典以此 key 作为键，减少列标题展示替换对行数据访问的影响。
        /// 未设置时默认使用 <see cref="Header"/> 兼容旧逻辑。
        /// </summary>
        public string FieldKey { get; set; }

        /// <summary>
        /// 行字典使用的列值 key：
        /// 优先使用 <see cref="FieldKey"/>，其次回退 <see cref="Header"/>。
        /// </summary>
        public string Key => string.IsNullOrWhiteSpace(FieldKey) ? Header : FieldKey;
    }

    /// <summary>
    /// 动态导入行：列字典 + 行号。
    /// <para>
    /// 使用 <see cref="StringComparer.OrdinalIgnoreCase"/> 保证列名查找不区分大小写。
    /// </para>
    /// </summary>
    public class ExcelDynamicRow
    {
        /// <summary>
        /// Excel 物理行号（1 起）
        /// </summary>
        public int RowNo { get; set; }

        /// <summary>
        /// 列名 → 单元格原始文本值
        /// </summary>
        public Dictionary<string, string> Values { get; set; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        
        /// <summary>
        /// 错误原因
        /// </summary>
        public string ErrorReason { get; set; }
    }
}
