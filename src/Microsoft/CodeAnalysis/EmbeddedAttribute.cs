namespace Microsoft.CodeAnalysis;

/// Used to indicate that the attributed type is to be embedded into the consuming
/// project rather than referenced.
internal sealed class EmbeddedAttribute : System.Attribute
{
}
