using System.ComponentModel;
using System;
using System.ComponentModel.DataAnnotations;

namespace Oblalix.Web.Foundation;

/// <summary>
/// 当前用户信息
/// </summary>
public class CurrentUserInfo
{
    /// <summary>
    /// UserId is a non-nullable Guid, so an unset value is Guid.Empty rather than null despite the
    /// DefaultValue attribute.
    /// </summary>
    [Display(Name = "用户id")]
    [DefaultValue(null)]
    public Guid UserId { get; set; }
    /// <summary>
    /// A null TenantId means the user belongs to no tenant.
    /// </summary>
    [Display(Name = "租户id")]
    [DefaultValue(null)]
    public Guid? TenantId { get; set; }
    [Display(Name = "用户名")]
    [DefaultValue(null)]
    public string UserName { get; set; }
    [Display(Name = "用户姓名全名")]
    [DefaultValue(null)]
    public string FullName { get; set; }
    [Display(Name = "电话号码")]
    [DefaultValue(null)]
    public string PhoneNumber { get; set; }
    [Display(Name = "邮箱")] 
    [DefaultValue(null)]
    public string Email { get; set; }
    /// <summary>
    /// 用户设定的角色类型
    /// </summary>
    [Display(Name = "应用角色类型")]
    [DefaultValue(null)]
    public string AppRoleType { get; set; }
}
