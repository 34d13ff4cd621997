// Oblalix.Web.Foundation assembly reserved namespace
namespace Oblalix.Web.Reserved
{
    /// <summary>
    /// 项目保留类
    /// </summary>
    internal class Reserved
    {
    }
}
