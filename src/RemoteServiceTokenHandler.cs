/*
 * Sits in an HttpClient handler pipeline and authorises each outgoing request. A Bearer
 * Authorization header on the incoming HTTP request is forwarded as is; without one, an
 * application token obtained through the client-credentials grant is attached. The app token and
 * its expiry live in static fields guarded by a static semaphore, so all handler instances share
 * one cached token and only one refresh runs at a time. The current tenant id, when set, is also
 * sent in the __tenant header.
 */
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Volo.Abp.DependencyInjection;
using Volo.Abp.MultiTenancy;

namespace Oblalix.Web.Foundation;

public class RemoteServiceTokenHandler : DelegatingHandler, ITransientDependency
{
    private static readonly SemaphoreSlim AppTokenLock = new(1, 1);
    private static string? _appToken;
    /// <summary>
    /// MinValue makes the first lookup treat the cache as expired.
    /// </summary>
    private static DateTimeOffset _appTokenExpiresAt = DateTimeOffset.MinValue;

    private readonly IHttpContextAccessor _httpContextAccessor;
    private readonly ICurrentTenant _currentTenant;
    private readonly IConfiguration _configuration;
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly ILogger<RemoteServiceTokenHandler> _logger;

    public RemoteServiceTokenHandler(
        IHttpContextAccessor httpContextAccessor,
        ICurrentTenant currentTenant,
        IConfiguration configuration,
        IHttpClientFactory httpClientFactory,
        ILogger<RemoteServiceTokenHandler> logger)
    {
        _httpContextAccessor = httpContextAccessor;
        _currentTenant = currentTenant;
        _configuration = configuration;
        _httpClientFactory = httpClientFactory;
        _logger = logger;
    }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        var httpContext = _httpContextAccessor.HttpContext;
        // StringValues.ToString gives an empty string when the header is absent, and the result is
        // null when there is no current HttpContext; both cases take the app-token branch.
        var authorization = httpContext?.Request.Headers["Authorization"].ToString();
        // 严格识别 Bearer 令牌：以 "Bearer " 起始（不区分大小写）才视为可透传的请求/服务令牌。
        // 其它情况统一使用应用令牌，避免把非 JWT 的杂值（甚至错误的 Authorization 头）当成 Bearer
        // 透传到下游导致 401。
        if (!string.IsNullOrWhiteSpace(authorization)
            && authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
        {
            // A Bearer header already set on the outgoing request is kept; otherwise the incoming
            // one takes the place of any other Authorization value.
            if (request.Headers.Authorization is null
                || request.Headers.Authorization.Scheme != "Bearer")
            {
                // The header is removed first because TryAddWithoutValidation appends rather than
                // replaces; the raw incoming value is then copied verbatim, scheme casing
                // included.
                request.Headers.Remove("Authorization");
                request.Headers.TryAddWithoutValidation("Authorization", authorization);
            }
        }
        else
        {
            var token = await GetAppTokenAsync(cancellationToken);
            if (!string.IsNullOrWhiteSpace(token))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }
            else
            {
                // 未配置 AppClientId/AppClientSecret 时，出站调用没有任何 Bearer 令牌会被下游 401 拒绝；
                // 这里给出明确提示，便于定位"无令牌 401"问题。
                _logger.LogWarning(
                    "出站调用 {Url} 时未取到当前请求的 Bearer 令牌，且未配置可用应用令牌（AuthServer:AppClientId/AppClientSecret），下游要求认证会返回 401。",
                    request.RequestUri);
            }
        }

        if (_currentTenant.Id.HasValue)
        {
            // The same remove-then-add, so the current tenant overrides any __tenant value already
            // on the request.
            request.Headers.Remove("__tenant");
            request.Headers.TryAddWithoutValidation("__tenant", _currentTenant.Id.Value.ToString());
        }

        return await base.SendAsync(request, cancellationToken);
    }

    private async Task<string?> GetAppTokenAsync(CancellationToken cancellationToken)
    {
        var authority = _configuration["AuthServer:Authority"];
        var clientId = _configuration["AuthServer:AppClientId"];
        var clientSecret = _configuration["AuthServer:AppClientSecret"];
        var scope = _configuration["AuthServer:AppScope"];
        // Without an authority, client id and secret, no token is requested and the caller only
        // logs a warning; the scope is optional.
        if (string.IsNullOrWhiteSpace(authority) || string.IsNullOrWhiteSpace(clientId) || string.IsNullOrWhiteSpace(clientSecret))
        {
            return null;
        }

        // Lock-free fast path, taken while the cached token is still before its expiry.
        if (_appToken != null && DateTimeOffset.UtcNow < _appTokenExpiresAt)
        {
            return _appToken;
        }

        // WaitAsync stays outside the try so that a wait cancelled by the token throws to the
        // caller without reaching finally and releasing a semaphore it never acquired.
        await AppTokenLock.WaitAsync(cancellationToken);
        try
        {
            // Repeated under the lock so that callers who waited behind a refresh reuse its token
            // instead of posting again.
            if (_appToken != null && DateTimeOffset.UtcNow < _appTokenExpiresAt)
            {
                return _appToken;
            }

            var tokenEndpoint = authority.TrimEnd('/') + "/connect/token";
            var fields = new Dictionary<string, string>
            {
                ["grant_type"] = "client_credentials",
                ["client_id"] = clientId,
                ["client_secret"] = clientSecret
            };
            if (!string.IsNullOrWhiteSpace(scope))
            {
                fields["scope"] = scope;
            }

            var client = _httpClientFactory.CreateClient();
            using var content = new FormUrlEncodedContent(fields);
            using var response = await client.PostAsync(tokenEndpoint, content, cancellationToken);
            if (!response.IsSuccessStatusCode)
            {
                var body = await response.Content.ReadAsStringAsync(cancellationToken);
                _logger.LogWarning("获取应用令牌失败（{Status}）：{Body}", response.StatusCode, body);
                // Failures return null rather than throwing, so the request still goes out without
                // a token; nothing is cached, so the next request tries again.
                return null;
            }

            var result = await response.Content.ReadFromJsonAsync<AppTokenResponse>(cancellationToken);
            if (string.IsNullOrWhiteSpace(result?.AccessToken))
            {
                _logger.LogWarning("获取应用令牌返回为空");
                return null;
            }

            _appToken = result.AccessToken;
            // The token is treated as expiring 60 seconds early but is kept for at least 30
            // seconds: expires_in 3600 caches it for 3540 seconds, while 60 or a missing value of
            // 0 caches it for 30.
            _appTokenExpiresAt = DateTimeOffset.UtcNow.AddSeconds(Math.Max(30, result.ExpiresIn - 60));
            return _appToken;
        }
        catch (Exception ex)
        {
            // Any exception inside the lock, including cancellation during the POST, is logged and
            // turned into null.
            _logger.LogWarning(ex, "获取应用令牌异常");
            return null;
        }
        finally
        {
            AppTokenLock.Release();
        }
    }

    /// <summary>
    /// Maps only the access_token and expires_in fields of the token endpoint's JSON response.
    /// </summary>
    private sealed class AppTokenResponse
    {
        [JsonPropertyName("access_token")]
        public string? AccessToken { get; set; }

        [JsonPropertyName("expires_in")]
        public int ExpiresIn { get; set; }
    }
}
