namespace Oblalix.Web.Foundation;

/// <summary>
/// 标准Dto。导出的时候有些项目只需继承，写个构造函数设置Title就行了。
/// 这个三栏类似CRM那里的三栏，这个东西挺实用的。
/// 之前主页布局的时候，也用到了基于主页的三栏布局。分别是ContentPanelMainheader，ContentPanelMainheaderLeft，ContentPanelMainheaderRight
/// </summary>
public interface IStandardDto
{
    /// <summary>
    /// 唯一Id，类似订单号（字符串）。
    /// </summary>
    string? UniqueId { get; set; }
}
