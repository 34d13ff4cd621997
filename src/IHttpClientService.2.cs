using System.Net.Http;
using System.Threading;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Oblalix.Web.Foundation;

/// <summary>
/// HTTP 客户端服务接口
/// </summary>
public interface IHttpClientService
{
    /// <summary>
    /// 创建预配置的 HTTP 客户端
    /// </summary>
    /// <param name="baseAddress">基础地址</param>
    /// <returns>配置好的 HttpClient 实例</returns>
    HttpClient GetHttpClient(string baseAddress);

    /// <summary>
    /// 发送 GET 请求
    /// </summary>
    /// <param name="url">请求URL</param>
    /// <param name="param">查询参数</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>响应内容</returns>
    Task<string?> SendGetAsync(string url, string? param = null, CancellationToken cancellationToken = default);

    /// <summary>
    /// 发送 POST 请求
    /// </summary>
    /// <param name="url">请求URL</param>
    /// <param name="postData">POST数据</param>
    /// <param name="contentType">内容类型</param>
    /// <param name="headers">自定义请求头</param>
    /// <param name="cancellationToken">取消令牌</param>
    /// <returns>响应内容</returns>
    Task<string?> SendPostAsync(string url, string postData,
        string? contentType = null, IDictionary<string, string>? headers = null,
        CancellationToken cancellationToken = default);
}
