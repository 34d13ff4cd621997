/*
 * Contract for outbound HTTP calls in two styles: SendGetAsync and SendPostAsync return the
 * response body as a string, while SendAsync and its GET and POST shortcuts return an
 * ApiCallResult instead.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Oblalix.Web.Foundation;

public interface IHttpClientService
{
    /// <summary>
    /// Returns a client for the given base address; creation and reuse are left to the
    /// implementation.
    /// </summary>
    HttpClient GetHttpClient(string baseAddress);

    /// <summary>
    /// param is an optional plain string; how it is joined to url is left to the implementation.
    /// </summary>
    Task<string> SendGetAsync(
        string url,
        string? param = null,
        CancellationToken cancellationToken = default);

    Task<string> SendPostAsync(
        string url,
        string postData,
        string? contentType = null,
        IDictionary<string, string>? headers = null,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// 统一发送入口
    /// </summary>
    Task<ApiCallResult> SendAsync(
        HttpMethod method,
        string url,
        string? body = null,
        string? contentType = null,
        IDictionary<string, string>? headers = null,
        TimeSpan? timeout = null,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// The result-returning variants add headers and an optional per-call timeout; a null timeout
    /// leaves the choice to the implementation.
    /// </summary>
    Task<ApiCallResult> SendGetResultAsync(
        string url,
        string? param = null,
        IDictionary<string, string>? headers = null,
        TimeSpan? timeout = null,
        CancellationToken cancellationToken = default);

    Task<ApiCallResult> SendPostResultAsync(
        string url,
        string? body = null,
        string? contentType = null,
        IDictionary<string, string>? headers = null,
        TimeSpan? timeout = null,
        CancellationToken cancellationToken = default);
}
