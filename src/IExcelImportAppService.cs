using System.Threading.Tasks;
using Volo.Abp;

namespace Oblalix.Web.Foundation;

/// <summary>
/// 通用 Excel 导入契约：模板下载与导入。
/// </summary>
public interface IExcelImportAppService
{
    /// <summary>
    /// 下载标准导入模板。
    /// </summary>
    Task<ExportResult> DownloadImportTemplateAsync();

    /// <summary>
    /// 按 fileKey 导入，返回导入结果。
    /// </summary>
    Task<ImportResult> ImportByFileKeyAsync(ExcelImportDto input);

    /// <summary>
    /// 直接传字节流导入（不作为远程服务暴露）。
    /// </summary>
    [RemoteService(true, IsEnabled = false)]
    Task<ImportResult> ImportBytesAsync(byte[] fileBytes);
}
