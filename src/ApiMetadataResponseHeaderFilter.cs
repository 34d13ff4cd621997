/*
 * An action filter for controller actions whose method carries an ApiMetadataAttribute with a
 * non-blank Number. For those actions it registers a response-start callback that writes the
 * number into an X-Api-Number response header. It then always runs the rest of the pipeline.
 */
using System.Reflection;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using Oblalix.Net.Core;

namespace Oblalix.Web.Foundation;

public sealed class ApiMetadataResponseHeaderFilter : IAsyncActionFilter
{
    private const string HeaderName = "X-Api-Number";

    public async Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
    {
        if (context == null) throw new ArgumentNullException(nameof(context));
        if (next == null) throw new ArgumentNullException(nameof(next));

        if (context.ActionDescriptor is ControllerActionDescriptor controllerAction)
        {
            // With inherit set to true, the attribute is also found on a base method that this
            // action overrides; a null MethodInfo just skips the header.
            var attr = controllerAction.MethodInfo?.GetCustomAttribute<ApiMetadataAttribute>(true);
            if (attr is not null)
            {
                var number = attr.Number;
                if (!string.IsNullOrWhiteSpace(number))
                    context.HttpContext.Response.OnStarting(
                        static (state) =>
                        {
                            // The static callback gets the response, header name and value from
                            // the tuple state instead of capturing them, and it runs only when the
                            // response begins; a header with this name already set, for example by
                            // the action, is kept.
                            try
                            {
                                var (resp, header, value) = ((HttpResponse, string, string))state;
                                if (!resp.Headers.ContainsKey(header))
                                    resp.Headers[header] = value;
                            }
                            catch
                            {
                                // ignore: never let header write failures propagate.
                            }

                            return Task.CompletedTask;
                        },
                        new ValueTuple<HttpResponse, string, string>(context.HttpContext.Response, HeaderName, number));
            }
        }

        // Runs even when no header was registered.
        await next();
    }
}
