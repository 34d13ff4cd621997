// Stand-in for the ABP package Volo.Abp.Http.Client, which is not served here: a remote service call that failed.
using Volo.Abp.Http;

namespace Volo.Abp.Http.Client;

public class AbpRemoteCallException : AbpException
{
    public AbpRemoteCallException(RemoteServiceErrorInfo error, Exception innerException = null)
        : base(error?.Message, innerException)
    {
        Error = error;
    }

    /// <summary>
    /// The error the service sent in its response body.
    /// </summary>
    public RemoteServiceErrorInfo Error { get; set; }

    /// <summary>
    /// The response's HTTP status code, 0 when there was no response.
    /// </summary>
    public int HttpStatusCode { get; set; }
}
