// Stands in for the missing namespace LorraRex.Windows, imported by a first-commit file
// that uses nothing from it; a namespace exists only through a type.
namespace LorraRex.Windows
{
    internal static class NamespaceAnchor
    {
    }
}
