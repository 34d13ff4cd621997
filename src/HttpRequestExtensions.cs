/*
 * Reads an uploaded file from a multipart/form-data request into a byte array, and throws
 * UserFriendlyException when the request is not a form or has no non-empty file.
 */
using Microsoft.AspNetCore.Http;
using Volo.Abp;

namespace Oblalix.Web.Foundation;

/// <summary>从 multipart 上传里读文件用的公共方法。</summary>
public static class HttpRequestExtensions
{
    public static async Task<byte[]> ReadUploadedFileAsync(this HttpRequest request, string fileDescription = "Excel")
    {
        if (!request.HasFormContentType)
        {
           throw new UserFriendlyException($"请以 multipart/form-data 上传{fileDescription}文件");
        }

        var form = await request.ReadFormAsync();
        // Takes the first file whatever its field name; any further files are ignored.
        var file = form.Files.FirstOrDefault();
        if (file == null || file.Length == 0)
        {
            throw new UserFriendlyException("未接收到上传文件（表单里的文件字段名不限，如 file / files）");
        }

        using var stream = file.OpenReadStream();
        using var memory = new MemoryStream();
        // The whole file is buffered in memory before the bytes are returned.
        await stream.CopyToAsync(memory);
        return memory.ToArray();
    }
}
