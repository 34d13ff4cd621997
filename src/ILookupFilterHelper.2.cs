using System.Collections.Generic;
using System.Threading.Tasks;

namespace Oblalix.Web.Foundation
{
    /// <summary>
    /// Default Lookup辅助
    /// </summary>
    public interface ILookupFilterHelper
    {
        /// <summary>
        /// 查询转查询
        /// </summary>
        /// <param name="keyValuePair"></param>
        /// <returns></returns>
        Task<string> AndFilterToPredicate(Dictionary<string, object> keyValuePair);

    }
}
