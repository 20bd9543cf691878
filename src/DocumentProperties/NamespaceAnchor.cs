// Stands in for the missing namespace LorraRex.DocumentProperties, imported by a first-commit file
// that uses nothing from it; a namespace exists only through a type.
namespace LorraRex.DocumentProperties
{
    internal static class NamespaceAnchor
    {
    }
}
