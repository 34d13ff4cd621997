namespace Oblalix.Web.Foundation
{
    /// <summary>
    /// 基础类库配置
    /// </summary>
    public class FakeHelperOptions
    {
        /// <summary>
        /// 生成模拟数据语言环境
        /// </summary>
        public string Culture { get; set; } = "en";

        /// <summary>
        /// 是否忽略有初始值的属性
        /// </summary>
        public bool IsEmpty { get; set; } = false;
    }
}
