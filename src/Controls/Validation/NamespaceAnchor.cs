// Stands in for the missing namespace LorraRex.Controls.Validation, imported by a first-commit file
// that uses nothing from it; a namespace exists only through a type.
namespace LorraRex.Controls.Validation
{
    internal static class NamespaceAnchor
    {
    }
}
