/*
 * These tests cover three ASP.NET Core pieces. The first is the ReadUploadedFileAsync request
 * extension. The second is ApiMetadataResponseHeaderFilter, run inside a real MVC pipeline on a
 * test server. The third is SampleAsyncResultFilter, called directly with contexts built by hand.
 * RequestOf copies an HttpContent into a bare POST request with a matching body and content type,
 * so the upload reader runs without a server. ApiMetadataProbeController has one route for each
 * header case.
 */
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Oblalix.Net.Core;
using Oblalix.Web.Foundation.Filters;
using Volo.Abp;

namespace Oblalix.Web.Foundation.Tests;

/// <summary>
/// The class is public so that MVC discovers it in the application part added for the test server.
/// </summary>
[Route("j33")]
public class ApiMetadataProbeController : ControllerBase
{
    [HttpGet("with"), ApiMetadata("A-001")]
    public string With() => "ok";

    [HttpGet("without")]
    public string Without() => "ok";

    [HttpGet("blank"), ApiMetadata(" ")]
    public string Blank() => "ok";

    [HttpGet("own"), ApiMetadata("A-002")]
    public string Own()
    {
        // The action writes the header itself, and the test expects the filter to leave this value
        // in place.
        Response.Headers["X-Api-Number"] = "mine";
        return "ok";
    }
}

public class AspNetCoreTests
{
    private static async Task<HttpRequest> RequestOf(HttpContent content)
    {
        var context = new DefaultHttpContext();
        context.Request.Method = "POST";
        // The multipart content type carries the boundary, which the form reader needs to split
        // the body.
        context.Request.ContentType = content.Headers.ContentType!.ToString();
        context.Request.Body = new MemoryStream(await content.ReadAsByteArrayAsync());
        return context.Request;
    }

    [Fact]
    public async Task Reads_the_first_uploaded_file_of_a_multipart_request()
    {
        var form = new MultipartFormDataContent
        {
            { new StringContent("note"), "remark" },
            { new ByteArrayContent([1, 2, 3]), "files", "a.xlsx" },
            { new ByteArrayContent([9]), "other", "b.xlsx" },
        };
        // Only the first file part counts: the text field has no file name, and b.xlsx comes
        // later.
        Assert.Equal([1, 2, 3], await (await RequestOf(form)).ReadUploadedFileAsync());

        var json = await RequestOf(new StringContent("{}", Encoding.UTF8, "application/json"));
        // A request that is not a form throws, and the label passed in appears in the message.
        var notForm = await Assert.ThrowsAsync<UserFriendlyException>(() => json.ReadUploadedFileAsync("图片"));
        Assert.Contains("图片", notForm.Message);

        var noFile = await RequestOf(new MultipartFormDataContent { { new StringContent("x"), "remark" } });
        // A form without a file part must throw, and so must a form whose file is empty.
        await Assert.ThrowsAsync<UserFriendlyException>(() => noFile.ReadUploadedFileAsync());
        var emptyFile = await RequestOf(new MultipartFormDataContent { { new ByteArrayContent([]), "file", "e.xlsx" } });
        await Assert.ThrowsAsync<UserFriendlyException>(() => emptyFile.ReadUploadedFileAsync());
    }

    [Fact]
    public async Task Api_metadata_filter_sets_the_api_number_header_in_mvc()
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseTestServer();
        builder.Logging.ClearProviders();
        builder.Services.AddControllers(o => o.Filters.Add<ApiMetadataResponseHeaderFilter>())
            .AddApplicationPart(typeof(ApiMetadataProbeController).Assembly);
        await using var app = builder.Build();
        app.MapControllers();
        await app.StartAsync();
        var client = app.GetTestClient();

        async Task<string> Header(string path)
        {
            var response = await client.GetAsync(path);
            response.EnsureSuccessStatusCode();
            // The result is null when the header is missing, and otherwise its values joined by
            // commas.
            return response.Headers.TryGetValues("X-Api-Number", out var values) ? string.Join(",", values) : null;
        }

        Assert.Equal("A-001", await Header("/j33/with"));
        Assert.Null(await Header("/j33/without"));
        // A blank number must add no header, the same as having no attribute at all.
        Assert.Null(await Header("/j33/blank"));
        Assert.Equal("mine", await Header("/j33/own"));
    }

    [Fact]
    public async Task Async_result_filter_cancels_an_empty_result()
    {
        var action = new ActionContext(new DefaultHttpContext(), new RouteData(), new ActionDescriptor());
        var filter = new SampleAsyncResultFilter();
        foreach (IActionResult result in new IActionResult[] { new EmptyResult(), new OkResult() })
        {
            // Each result gets a fresh context, so a Cancel set in the empty case cannot carry
            // over to the next one.
            var context = new ResultExecutingContext(action, [], result, null);
            var calls = 0;
            await filter.OnResultExecutionAsync(context, () =>
            {
                calls++;
                return Task.FromResult(new ResultExecutedContext(action, [], result, null));
            });
            var isEmpty = result is EmptyResult;
            // An EmptyResult must set Cancel and never call next, while any other result must call
            // next exactly once and leave Cancel false.
            Assert.Equal((isEmpty, isEmpty ? 0 : 1), (context.Cancel, calls));
        }
    }
}
