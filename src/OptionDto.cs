using System.ComponentModel.DataAnnotations;
using System.ComponentModel;

namespace Oblalix.Web.Foundation
{
    /// <summary>
    /// 选项dto
    /// </summary>
    public class OptionDto
    {
        /// <summary>
        /// 选项名
        /// </summary>
        [Display(Name = "选项名")]
        [DefaultValue(null)]
        public string Name { get; set; }

        /// <summary>
        /// 选项值
        /// </summary>
        [Display(Name = "选项值")]
        [DefaultValue(null)]
        public string Value { get; set; }

        /// <summary>
        /// 选项值
        /// </summary>
        [Display(Name = "选项值")]
        [DefaultValue(null)]
        public Guid? GuidValue { get; set; }

        /// <summary>
        /// 是否禁用
        /// </summary>
        [Display(Name = "是否禁用")]
        [DefaultValue(false)]
        public bool Disabled { get; set; }
    }
}
