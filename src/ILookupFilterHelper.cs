using System.Collections.Generic;
using System.Threading.Tasks;

namespace Oblalix.Web.Foundation;

public interface ILookupFilterHelper
{
    /// <summary>
    /// Values are typed object, so any runtime type can arrive for each key.
    /// </summary>
    Task<string> AndFilterToPredicate(Dictionary<string, object> keyValuePair);
}
