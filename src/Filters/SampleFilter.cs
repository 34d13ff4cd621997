using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace Oblalix.Web.Foundation.Filters;

public class SampleResultFilter : IResultFilter
{
    public void OnResultExecuted(ResultExecutedContext context)
    {
    }

    public void OnResultExecuting(ResultExecutingContext context)
    {
    }
}

public class SampleAsyncResultFilter : IAsyncResultFilter
{
    public async Task OnResultExecutionAsync(
        ResultExecutingContext context,
        ResultExecutionDelegate next)
    {
        // Setting Cancel and skipping next() stops the result from executing, so nothing is
        // written for an EmptyResult.
        if (context.Result is EmptyResult)
        {
            context.Cancel = true;
            return;
        }

        await next();
    }
}
