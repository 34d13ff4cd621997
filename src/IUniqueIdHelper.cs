using System.Threading.Tasks;

namespace Oblalix.Web.Foundation;
/// <summary>
/// As a string, a 64-bit IdGen id keeps full precision in JSON clients that lose digits above 2^53.
/// </summary>
public interface IUniqueIdHelper
{
    /// <summary>
    /// 产生一个唯一Id。基于IdGen包。
    /// </summary>
    /// <returns></returns>
    Task<string> CreateUniqueIdAsync();
}
