/*
 * Holds a nullable view count, labelled for display, as the only data of this type.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Oblalix.Web.Foundation;

public class ViewedNumberChangedEto
{
    /// <summary>
    ///     浏览量
    /// </summary>
    [DisplayName("浏览量")]
    [Display(Name = "浏览量")]
    public int? ViewedNumber { get; set; }
}
