// Stand-in for the ABP package Volo.Abp.Http.Abstractions, which is not served here: the error a remote service sent back.
namespace Volo.Abp.Http;

public class RemoteServiceErrorInfo
{
    public RemoteServiceErrorInfo(string message = null, string code = null)
    {
        Message = message;
        Code = code;
    }

    public string Message { get; set; }

    public string Code { get; set; }
}
