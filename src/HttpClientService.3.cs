using Microsoft.Extensions.Logging;
using Oblalix.Utils;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using Volo.Abp;
using Volo.Abp.DependencyInjection;

namespace Oblalix.Web.Foundation;

/// <summary>
/// HttpClientService 用于服务器端调用第三方系统接口
/// </summary>
public class HttpClientService : IHttpClientService, ISingletonDependency
{
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly ILogger<HttpClientService> _logger;

    public HttpClientService(IHttpClientFactory httpClientFactory, ILogger<HttpClientService> logger)
    {
        _httpClientFactory = httpClientFactory ?? throw new ArgumentNullException(nameof(httpClientFactory));
        _logger = logger;
    }

    // ---------------- 基础方法 ----------------

    public HttpClient GetHttpClient(string baseAddress)
    {
        // Every call returns a new client from the factory, so setting BaseAddress here does not
        // affect clients handed out elsewhere.
        var client = _httpClientFactory.CreateClient("yq");

        // A null or blank address leaves BaseAddress unset, so requests on this client need
        // absolute URLs, which ValidateUrl requires of both send methods.
        if (!string.IsNullOrWhiteSpace(baseAddress))
        {
            if (Uri.TryCreate(baseAddress, UriKind.Absolute, out var uri))
            {
                client.BaseAddress = uri;
            }
            else
            {
                throw new ArgumentException($"无效的基础地址: {baseAddress}", nameof(baseAddress));
            }
        }

        return client;
    }

    // ---------------- 异步方法 ----------------

    public async Task<string> SendGetAsync(string url, string param = null, CancellationToken cancellationToken = default)
    {
        ValidateUrl(url);

        // A '?' is prepended unless the caller already supplied one, so "id=5" and "?id=5" build
        // the same query.
        var query = string.IsNullOrWhiteSpace(param) ? string.Empty : (param.StartsWith('?') ? param : "?" + param);
        var requestUrl = url + query;
        var fallbackContent = $"{url}-{param}";

        var client = GetHttpClient(null);
        try
        {
            // Checked before sending so an already-cancelled token makes no network call.
            cancellationToken.ThrowIfCancellationRequested();
            using var response = await client.GetAsync(requestUrl, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false);
            // A non-success status throws here and is wrapped with the url below.
            response.EnsureSuccessStatusCode();

            var content = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
            // An empty body is replaced by "{url}-{param}", so callers never receive an empty
            // string.
            return string.IsNullOrEmpty(content) ? fallbackContent : content;
        }
        catch (Exception ex) when (ShouldWrapException(ex))
        {
            throw HttpRequestExceptionHelper.Wrap(ex, url);
        }
    }

    public async Task<string> SendPostAsync(string url,
                                            string postData,
                                            string contentType = null,
                                            IDictionary<string, string> headers = null,
                                            CancellationToken cancellationToken = default)
    {
        ValidateUrl(url);

        var fallbackContent = $"{url}-{postData}";
        // Defaults to JSON when no content type is given. A supplied value is trimmed.
        var contentTypeToUse = string.IsNullOrWhiteSpace(contentType) ? "application/json" : contentType.Trim();

        // 使用命名客户端
        var client = GetHttpClient(null);

        try
        {
            // A null body is sent as empty content rather than failing.
            using var content = new StringContent(postData ?? string.Empty, Encoding.UTF8, contentTypeToUse);

            using var requestMessage = new HttpRequestMessage(HttpMethod.Post, url);
            requestMessage.Content = content;

            // 添加自定义请求头（如果有）
            if (headers != null)
            {
                foreach (var header in headers)
                {
                    if (!string.IsNullOrWhiteSpace(header.Key))
                    {
                        // Content headers such as Content-Type are refused on the request, so they
                        // go on Content.Headers. Blank keys are skipped.
                        if (!requestMessage.Headers.TryAddWithoutValidation(header.Key, header.Value))
                        {
                            // 内容相关的特殊头部位于 Content.Headers
                            try
                            {
                                requestMessage.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value);
                            }
                            catch
                            {
                                // 忽略无法添加的特殊头部
                            }
                        }
                    }
                }
            }

            cancellationToken.ThrowIfCancellationRequested();
            using var response = await client.SendAsync(requestMessage, cancellationToken).ConfigureAwait(false);

            // 确保请求成功
            response.EnsureSuccessStatusCode();

            var responseContent = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
            return string.IsNullOrEmpty(responseContent) ? fallbackContent : responseContent;
        }
        catch (Exception ex) when (ShouldWrapException(ex))
        {
            throw HttpRequestExceptionHelper.Wrap(ex, url);
        }
    }

    // ---------------- 私有辅助 ----------------

    private static void ValidateUrl(string url)
    {
        if (string.IsNullOrWhiteSpace(url))
        {
            throw new UserFriendlyException("url 不能为空");
        }

        if (!Uri.TryCreate(url, UriKind.Absolute, out _))
        {
            throw new UserFriendlyException("url 格式不正确，必须为绝对地址。");
        }
    }

    /// <summary>
    /// Validation errors and cancellations, including timeouts surfacing as TaskCanceledException,
    /// pass through unwrapped.
    /// </summary>
    private static bool ShouldWrapException(Exception ex)
        => ex is not UserFriendlyException && ex is not OperationCanceledException;
}
