using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Oblalix.Web.Foundation;

/// <summary>
/// 当前用户信息
/// </summary>
public class CurrentUserInfo
{
    /// <summary>
    /// 用户id
    /// </summary>
    [Display(Name = "用户id")]
    public Guid UserId { get; set; }

    /// <summary>
    /// 租户id
    /// </summary>
    [Display(Name = "租户id")]
    [DefaultValue(null)]
    public Guid? TenantId { get; set; }

    /// <summary>
    /// 用户名
    /// </summary>
    [Display(Name = "用户名")]
    [DefaultValue(null)]
    public string UserName { get; set; }

    /// <summary>
    /// 用户姓名全名
    /// </summary>
    [Display(Name = "用户姓名全名")]
    [DefaultValue(null)]
    public string FullName { get; set; }

    /// <summary>
    /// 电话号码
    /// </summary>
    [Display(Name = "电话号码")]
    [DefaultValue(null)]
    public string PhoneNumber { get; set; }

    /// <summary>
    /// 邮箱
    /// </summary>
    [Display(Name = "邮箱")]
    [DefaultValue(null)]
    public string Email { get; set; }

    /// <summary>
    /// 应用角色类型
    /// </summary>
    [Display(Name = "应用角色类型")]
    [DefaultValue(null)]
    public string AppRoleType { get; set; }
}
