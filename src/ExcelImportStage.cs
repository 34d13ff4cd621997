namespace Oblalix.Web.Foundation;

/// <summary>
/// 通用 Excel 导入的阶段标识。
/// </summary>
public enum ExcelImportStage
{
    /// <summary>Parsing.</summary>
    Parsing,

    /// <summary>Validating.</summary>
    Validating,

    /// <summary>Persisting.</summary>
    Persisting,

    /// <summary>Completed.</summary>
    Completed,
}
