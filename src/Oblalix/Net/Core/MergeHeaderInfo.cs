namespace Oblalix.Net.Core
{
    /// <summary>
    /// 合并表头信息：在列标题行上方，把第 StartColumn 到 EndColumn 列（从0开始）合并为一个分组标题
    /// </summary>
    public class MergeHeaderInfo
    {
        /// <summary>
        /// 分组标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 起始列索引（从0开始）
        /// </summary>
        public int StartColumn { get; set; }

        /// <summary>
        /// 结束列索引（从0开始，包含）
        /// </summary>
        public int EndColumn { get; set; }
    }
}
