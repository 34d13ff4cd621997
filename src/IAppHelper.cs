using System.Threading.Tasks;
using Microsoft.Extensions.Localization;

namespace Oblalix.Web.Foundation;

public interface IAppHelper
{
    /// <summary>
    /// Same signature as IUniqueIdHelper.CreateUniqueIdAsync; the id comes back as a string.
    /// </summary>
    Task<string> CreateUniqueIdAsync();

    Task<string> CreateIdCodeAsync();

    string ReplaceEnvironmentNewline(string str, string replaceStr);

    IStringLocalizer BaseStringLocalizer();
}
