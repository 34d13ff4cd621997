/*
 * Holds one menu entry as a data model: its name, URL, identifiers, type and child entries. Only
 * DisplayName and Url are marked required for validation, and each property carries display labels
 * plus an Export attribute.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Oblalix.Net.Core;

namespace Oblalix.Web.Foundation.Models;

/// <summary>
/// ChildMenus holds instances of this same class, so entries nest into a tree of any depth.
/// ParentId and UniqueId are plain strings, and nothing here checks that a child's ParentId matches
/// its parent's UniqueId.
/// </summary>
public class MenuInformationModel
{
    /// <summary>
    /// 菜单的名称
    /// </summary>
    [DisplayName("菜单名")]
    [Export]
    [Display(Name = "菜单名")]
    [Required]
    public string DisplayName { get; set; }
    
    /// <summary>
    /// 菜单的url
    /// </summary>
    [DisplayName("地址")]
    [Export]
    [Display(Name = "地址")]
    [Required]
    public string Url { get; set; }
    /// <summary>
    /// 菜单唯一值
    /// </summary>
    [DisplayName("唯一id")]
    [Export]
    [Display(Name = "唯一id")]
    public string UniqueId { get; set; }

    /// <summary>
    /// 菜单父级Id
    /// </summary>
    [DisplayName("父级id")]
    [Export]
    [Display(Name = "父级id")]
    public string ParentId { get; set; }

    /// <summary>
    /// 菜单类型
    /// </summary>
    [DisplayName("菜单类型")]
    [Export]
    [Display(Name = "菜单类型")]
    public string MenuType { get; set; }
    /// <summary>
    /// 菜单子级
    /// </summary>
    [DisplayName("子菜单")]
    [Export]
    [Display(Name = "子菜单")]
    public List<MenuInformationModel> ChildMenus { get; set; }
}
