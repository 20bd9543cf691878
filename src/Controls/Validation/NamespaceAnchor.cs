// A type, so that the namespace LorraRex.Controls.Validation exists for the file that imports it (and uses nothing from it).
namespace LorraRex.Controls.Validation
{
    internal static class NamespaceAnchor
    {
    }
}
