namespace Oblalix.Web.Reserved;

/// <summary>
/// Empty internal placeholder type; it declares no members.
/// </summary>
internal class Reserved
{
}
