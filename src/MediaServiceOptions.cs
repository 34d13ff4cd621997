namespace Oblalix.Web.Foundation;

/// <summary>
/// 媒体/资料服务接口配置。
/// 本地调试：http://localhost:44391/api-docs/v3/index.html
/// </summary>
public class MediaServiceOptions
{
    public const string SectionName = "MediaService";

    public const string DefaultApiPrefix = "/api/media-service";

    /// <summary>
    /// 默认线上地址（含 /api/media-service），用于配置中心或本地未配置时的兜底。
    /// </summary>
    public const string DefaultBaseUrl = "https://api.media.example/api/media-service";

    /// <summary>
    /// Swagger文档地址：http://localhost:44391/api-docs/v3/index.html
    /// 可写基址（不含 /api/media-service）：http://localhost:44391 或 https://api.media.example
    /// 其他站点转发时也可写为完整前缀：.../api/media-service
    /// 为空时使用 <see cref="DefaultBaseUrl"/>。
    /// </summary>
    public string BaseUrl { get; set; } = DefaultBaseUrl;

    public string? AuthServerUrl { get; set; }

    public string? ClientId { get; set; }

    public string? ClientSecret { get; set; }

    public string? Scope { get; set; } = "MediaService";

    /// <summary>
    /// 解析后的 API 路径（以 /api/media-service 结尾）。
    /// </summary>
    public string? ResolveApiBaseUrl() => Normalize(string.IsNullOrWhiteSpace(BaseUrl) ? DefaultBaseUrl : BaseUrl);

    /// <summary>
    /// 将配置归一化为「以 /api/media-service 结尾」的路径，兼容多种写法：
    /// 1) 基址 http://host:port
    /// 2) 完整前缀 http://host:port/api/media-service
    /// 本地端口如 https://localhost:44391（按配置使用；具体调试时再改）。
    /// </summary>
    public static string? Normalize(string? baseUrl)
    {
        if (string.IsNullOrWhiteSpace(baseUrl))
        {
            // Returns null for blank input. ResolveApiBaseUrl substitutes DefaultBaseUrl before
            // calling, so it gets a non-null result.
            return null;
        }

        // Trailing slashes are stripped first, so a base ending in "/" still gets exactly one
        // prefix: "host:44391/" becomes "host:44391/api/media-service".
        var trimmed = baseUrl.Trim().TrimEnd('/');
        // The match ignores case, so a value already ending in the prefix in any casing is left
        // unchanged. A prefix elsewhere in the path is not detected.
        if (!trimmed.EndsWith(DefaultApiPrefix, StringComparison.OrdinalIgnoreCase))
        {
            trimmed += DefaultApiPrefix;
        }

        return trimmed;
    }
}
