/*
 * Async result filter that cancels result execution when the action produced an EmptyResult; any
 * other result continues down the pipeline through next.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace Oblalix.Web.Foundation.Filters;

public class SampleAsyncResultFilter : IAsyncResultFilter, IFilterMetadata
{
	public async Task OnResultExecutionAsync(ResultExecutingContext context, ResultExecutionDelegate next)
	{
		if (context.Result is EmptyResult)
		{
			context.Cancel = true;
		}
		else
		{
			await next();
		}
	}
}
