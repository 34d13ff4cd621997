using Microsoft.Extensions.Localization;
using System.Threading.Tasks;

namespace Oblalix.Web.Foundation
{
    /// <summary>
    /// App辅助扩展
    /// </summary>

    public interface IAppHelper
    {
        /// <summary>
        /// 创建16位大小写字母和数字
        /// </summary>
        /// <returns></returns>
        Task<string> CreateUniqueIdAsync();
        /// <summary>
        /// 创建25位大小写字母和数字
        /// </summary>
        /// <returns></returns>
        Task<string> CreateIdCodeAsync();
        /// <summary>
        /// 替换系统换行
        /// </summary>
        /// <returns></returns>        
        string ReplaceEnvironmentNewline(string str, string replaceStr);

        /// <summary>
        /// 创建基础的前端语言处理函数
        /// </summary>
        /// <returns></returns>
        IStringLocalizer BaseStringLocalizer();

    }
}
