using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Oblalix.Web.Foundation;

/// <summary>
/// Event payload carrying only the nullable view count.
/// </summary>
public class ViewedNumberChangedEto
{
    [DisplayName("浏览量")]
    [Display(Name = "浏览量")]
    public int? ViewedNumber { get; set; }
}
