/*
 * Menu entry model whose properties each carry Export, DisplayName and Display with the same
 * label, so tools that match on Display names can bind them. Name and address are Required, and
 * ChildMenus nests entries into a tree.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Oblalix.Net.Core;
using System.ComponentModel.DataAnnotations;

namespace Oblalix.Web.Foundation.Models;

public class MenuInfoModel
{
    [Required]
    [Export]
    [DisplayName("菜单名")]
    [Display(Name = "菜单名")]
    public string DisplayName { get; set; }

    [Required]
    [Export]
    [DisplayName("地址")]
    [Display(Name = "地址")]
    public string Url { get; set; }

    [Export]
    [DisplayName("唯一id")]
    [Display(Name = "唯一id")]
    public string UniqueId { get; set; }

    [Export]
    [DisplayName("父级id")]
    [Display(Name = "父级id")]
    public string ParentId { get; set; }

    [Export]
    [DisplayName("菜单类型")]
    [Display(Name = "菜单类型")]
    public string MenuType { get; set; }

    [Export]
    [DisplayName("子菜单")]
    [Display(Name = "子菜单")]
    public List<MenuInfoModel> ChildMenus { get; set; }

}
