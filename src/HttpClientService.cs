/*
 * Sends HTTP requests through the factory's "yq" named client in two styles. SendGetAsync and
 * SendPostAsync throw on failure, letting UserFriendlyException and cancellation through and
 * wrapping everything else with HttpRequestExceptionHelper; they return a "url-data" string when
 * the body is empty. SendAsync, with SendGetResultAsync and SendPostResultAsync as thin wrappers,
 * turns non-2xx statuses, timeouts, cancellation, network and other errors into an ApiCallResult
 * carrying status, body and elapsed milliseconds. Every sender first checks that the url is
 * absolute and takes a client without a base address. The singleton holds no state beyond the
 * factory and logger.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Volo.Abp;
using Volo.Abp.DependencyInjection;

namespace Oblalix.Web.Foundation;

/// <summary>
/// 提供统一的 HTTP 请求实现，从 IHttpClientFactory 获取名为 "yq" 的 HttpClient 实例。
/// </summary>
public class HttpClientService : IHttpClientService, ISingletonDependency
{
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly ILogger<HttpClientService> _logger;

    public HttpClientService(
        IHttpClientFactory httpClientFactory,
        ILogger<HttpClientService> logger)
    {
        _httpClientFactory = httpClientFactory ?? throw new ArgumentNullException(nameof(httpClientFactory));
        _logger = logger;
    }

    public HttpClient GetHttpClient(string baseAddress)
    {
        // CreateClient returns a new HttpClient instance per call, so setting BaseAddress below
        // affects only this caller's client.
        var client = _httpClientFactory.CreateClient("yq");

        // Null or whitespace keeps whatever base address the "yq" registration configured; every
        // sender in this class passes null.
        if (!string.IsNullOrWhiteSpace(baseAddress))
        {
            if (Uri.TryCreate(baseAddress, UriKind.Absolute, out var uri))
            {
                client.BaseAddress = uri;
            }
            else
            {
                // A relative or malformed value such as "api/items" fails Uri.TryCreate with
                // UriKind.Absolute and is rejected.
                throw new ArgumentException($"无效的基础地址: {baseAddress}", nameof(baseAddress));
            }
        }

        return client;
    }

    public async Task<string> SendGetAsync(
        string url,
        string? param = null,
        CancellationToken cancellationToken = default)
    {
        ValidateUrl(url);

        var queryString = string.IsNullOrWhiteSpace(param)
            ? string.Empty
            : (param.StartsWith('?') ? param : $"?{param}");

        var requestUri = $"{url}{queryString}";
        var fallbackContent = $"{url}-{param}";
        var client = GetHttpClient(null);

        try
        {
            // An already-cancelled token stops here before any request is sent, and
            // ShouldWrapException lets that cancellation propagate unwrapped.
            cancellationToken.ThrowIfCancellationRequested();
            using var response = await client
                .GetAsync(requestUri, HttpCompletionOption.ResponseContentRead, cancellationToken)
                .ConfigureAwait(false);

            // Turns any non-2xx status into an HttpRequestException, which the catch filter below
            // wraps with the url.
            response.EnsureSuccessStatusCode();

            var responseText = await response.Content
                .ReadAsStringAsync(cancellationToken)
                .ConfigureAwait(false);

            return string.IsNullOrEmpty(responseText)
                ? fallbackContent
                : responseText;
        }
        catch (Exception ex) when (ShouldWrapException(ex))
        {
            throw HttpRequestExceptionHelper.Wrap(ex, url);
        }
    }

    public async Task<string> SendPostAsync(
        string url,
        string postData,
        string? contentType = null,
        IDictionary<string, string>? headers = null,
        CancellationToken cancellationToken = default)
    {
        ValidateUrl(url);

        // A null postData still yields "url-" here and is sent as an empty body below.
        var fallbackContent = $"{url}-{postData}";
        // Defaults to JSON; StringContent adds a UTF-8 charset to whichever media type is used.
        var mediaType = string.IsNullOrWhiteSpace(contentType) ? "application/json" : contentType.Trim();
        var client = GetHttpClient(null);

        try
        {
            using var content = new StringContent(
                postData ?? string.Empty,
                System.Text.Encoding.UTF8,
                mediaType);

            using var request = new HttpRequestMessage(HttpMethod.Post, url)
            {
                Content = content
            };

            // 自定义请求头追加到请求上
            if (headers != null)
            {
                foreach (var header in headers)
                {
                    if (string.IsNullOrWhiteSpace(header.Key)) continue;
                    // Headers the request collection refuses, such as Content-Type, are retried as
                    // content headers; a header refused by both is dropped, the same as in
                    // ApplyHeaders.
                    if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value))
                    {
                        try
                        {
                            request.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        }
                        catch
                        {
                            // 非法请求头直接忽略，不影响主流程
                        }
                    }
                }
            }

            cancellationToken.ThrowIfCancellationRequested();
            using var response = await client
                .SendAsync(request, cancellationToken)
                .ConfigureAwait(false);

            response.EnsureSuccessStatusCode();

            var responseText = await response.Content
                .ReadAsStringAsync(cancellationToken)
                .ConfigureAwait(false);

            return string.IsNullOrEmpty(responseText) ? fallbackContent : responseText;
        }
        catch (Exception ex) when (ShouldWrapException(ex))
        {
            throw HttpRequestExceptionHelper.Wrap(ex, url);
        }
    }

    /// <summary>
    /// 通用 HTTP 请求。<paramref name="url"/> 须为包含 scheme+host+path 的绝对地址。
    /// 超时时间 <paramref name="timeout"/> 为 null 时，以 HttpClient 自身 Timeout 为准。
    /// </summary>
    public async Task<ApiCallResult> SendAsync(
        HttpMethod method,
        string url,
        string? body = null,
        string? contentType = null,
        IDictionary<string, string>? headers = null,
        TimeSpan? timeout = null,
        CancellationToken cancellationToken = default)
    {
        // A null method or an empty or relative url throws here, before the try, instead of
        // becoming a result.
        ArgumentNullException.ThrowIfNull(method);
        ValidateUrl(url);

        var mediaType = string.IsNullOrWhiteSpace(contentType) ? "application/json" : contentType.Trim();
        var client = GetHttpClient(null);
        var stopwatch = Stopwatch.StartNew();
        // The timeout source starts counting when it is created and exists only when a timeout is
        // given; the linked source cancels on whichever of it and the caller's token fires first.
        using var timeoutSource = timeout.HasValue
            ? new CancellationTokenSource(timeout.Value)
            : null;
        using var linkedSource = timeoutSource == null
            ? null
            : CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, timeoutSource.Token);
        var effectiveToken = linkedSource?.Token ?? cancellationToken;

        try
        {
            using var request = new HttpRequestMessage(method, url);
            // A null body sends no content at all, so mediaType goes unused and content-only
            // headers such as Content-Type are skipped by ApplyHeaders.
            if (body != null)
            {
                request.Content = new StringContent(body, System.Text.Encoding.UTF8, mediaType);
            }

            ApplyHeaders(request, headers);

            // ResponseContentRead buffers the full body before returning, and the same effective
            // token also bounds the body read below.
            using var response = await client
                .SendAsync(request, HttpCompletionOption.ResponseContentRead, effectiveToken)
                .ConfigureAwait(false);

            var responseText = await response.Content
                .ReadAsStringAsync(effectiveToken)
                .ConfigureAwait(false);

            stopwatch.Stop();
            var statusCode = (int)response.StatusCode;

            if (response.IsSuccessStatusCode)
            {
                // 2xx：HTTP 层“通信成功”。业务是否成功由调用方根据响应体判断。
                return ApiCallResult.Ok(method.Method, url, statusCode, responseText, stopwatch.ElapsedMilliseconds);
            }

            // Non-2xx statuses are not thrown: they are logged with the body cut to 500 characters
            // by Truncate and returned as HttpError with the full body.
            _logger.LogWarning("{Method} {Url} 返回 HTTP {StatusCode}（{Elapsed}ms），响应：{ResponseBody}",
                method.Method, url, statusCode, stopwatch.ElapsedMilliseconds, Truncate(responseText, 500));
            return ApiCallResult.HttpError(method.Method, url, statusCode, responseText, stopwatch.ElapsedMilliseconds, null);
        }
        catch (OperationCanceledException ex) when (timeoutSource != null && timeoutSource.IsCancellationRequested)
        {
            // Reached only when the timeout source fired; if the caller also cancelled, this
            // branch still wins because its filter is checked first.
            stopwatch.Stop();
            _logger.LogWarning(ex, "{Method} {Url} 请求超时（{TimeoutSeconds}s）",
                method.Method, url, timeout!.Value.TotalSeconds);
            // The "0.#" format prints 2.5 seconds as "2.5" and 30 seconds as "30".
            return ApiCallResult.Failure(method.Method, url, ApiCallErrorCodes.Timeout,
                $"请求超时（{timeout.Value.TotalSeconds:0.#} 秒）", stopwatch.ElapsedMilliseconds, ex);
        }
        catch (OperationCanceledException ex)
        {
            // Caller cancellation ends here unlogged, as does the client's own Timeout, which
            // HttpClient raises as TaskCanceledException.
            stopwatch.Stop();
            return ApiCallResult.Failure(method.Method, url, ApiCallErrorCodes.Cancelled, "请求已取消", stopwatch.ElapsedMilliseconds, ex);
        }
        catch (HttpRequestException ex)
        {
            // Transport failures such as connection or DNS errors; status errors never reach this
            // branch because success is not enforced above.
            stopwatch.Stop();
            _logger.LogWarning(ex, "{Method} {Url} 网络请求失败", method.Method, url);
            return ApiCallResult.Failure(method.Method, url, ApiCallErrorCodes.Network, ex.Message, stopwatch.ElapsedMilliseconds, ex);
        }
        catch (Exception ex)
        {
            // Anything else, such as a malformed contentType rejected when StringContent parses
            // it, is logged as an error and reported as Unexpected.
            stopwatch.Stop();
            _logger.LogError(ex, "{Method} {Url} 请求异常", method.Method, url);
            return ApiCallResult.Failure(method.Method, url, ApiCallErrorCodes.Unexpected, ex.Message, stopwatch.ElapsedMilliseconds, ex);
        }
    }

    public Task<ApiCallResult> SendGetResultAsync(
        string url,
        string? param = null,
        IDictionary<string, string>? headers = null,
        TimeSpan? timeout = null,
        CancellationToken cancellationToken = default)
    {
        // Builds the query the same way as SendGetAsync; SendAsync validates the url only after
        // the query is appended.
        var queryString = string.IsNullOrWhiteSpace(param)
            ? string.Empty
            : (param.StartsWith('?') ? param : $"?{param}");

        // GET carries no body, so no content and no content headers are sent.
        return SendAsync(HttpMethod.Get, url + queryString, null, null, headers, timeout, cancellationToken);
    }

    public Task<ApiCallResult> SendPostResultAsync(
        string url,
        string? body = null,
        string? contentType = null,
        IDictionary<string, string>? headers = null,
        TimeSpan? timeout = null,
        CancellationToken cancellationToken = default)
    {
        return SendAsync(HttpMethod.Post, url, body, contentType, headers, timeout, cancellationToken);
    }

    /// <summary>
    /// 自定义请求头：先尝试作为请求头添加，若不能作为请求头（如 Content-Type）则尝试作为 Content 头。
    /// </summary>
    private static void ApplyHeaders(HttpRequestMessage request, IDictionary<string, string>? headers)
    {
        if (headers == null) return;

        foreach (var header in headers)
        {
            if (string.IsNullOrWhiteSpace(header.Key)) continue;
            // The content-header fallback happens only when content exists, and its return value
            // is ignored, so a header rejected by both collections disappears silently.
            if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value))
            {
                try
                {
                    request.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
                catch
                {
                    // 非法请求头直接忽略，不影响主流程
                }
            }
        }
    }

    private static string? Truncate(string? value, int maxLength)
    {
        // Example: 600 characters with maxLength 500 give the first 500 plus "...", 503 characters
        // in all; null, empty or short text is returned unchanged.
        if (string.IsNullOrEmpty(value) || value.Length <= maxLength) return value;
        return value[..maxLength] + "...";
    }

    private static void ValidateUrl(string url)
    {
        // Null, empty or whitespace urls fail with a UserFriendlyException, which
        // ShouldWrapException lets through unwrapped.
        if (string.IsNullOrWhiteSpace(url))
        {
            throw new UserFriendlyException("url 不能为空");
        }

        // 必须绝对 URL（scheme + host + path）。
        if (!Uri.TryCreate(url, UriKind.Absolute, out _))
        {
            throw new UserFriendlyException("url 格式不正确，必须为绝对地址。");
        }
    }

    /// <summary>
    /// 除 UserFriendlyException 与 OperationCanceledException 保留原异常外，
    /// 其余异常一律交给 HttpRequestExceptionHelper 包装后向上抛。
    /// </summary>
    private static bool ShouldWrapException(Exception ex)
    {
        // TaskCanceledException derives from OperationCanceledException, so request cancellations
        // and HttpClient timeouts also skip wrapping.
        return ex switch
        {
            UserFriendlyException => false,
            OperationCanceledException => false,
            _ => true
        };
    }
}
