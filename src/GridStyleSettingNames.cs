namespace Oblalix.Web.Foundation;

public static class GridStyleSettingNames
{
    /// <summary>
    /// Setting keys; renaming one orphans values already saved under it.
    /// </summary>
    public const string Bordered = "App.TableStyle.Bordered";

    public const string TableSize = "App.TableStyle.TableSize";
}
