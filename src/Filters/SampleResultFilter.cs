/*
 * Synchronous result filter whose before-result and after-result hooks are both empty, so results
 * pass through unchanged.
 */
using Microsoft.AspNetCore.Mvc.Filters;

namespace Oblalix.Web.Foundation.Filters;

public class SampleResultFilter : IResultFilter, IFilterMetadata
{
    public void OnResultExecuting(ResultExecutingContext context)
    {
    }

    public void OnResultExecuted(ResultExecutedContext context)
    {
    }
}
