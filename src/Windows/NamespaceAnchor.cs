// A type, so that the namespace LorraRex.Windows exists for the file that imports it (and uses nothing from it).
namespace LorraRex.Windows
{
    internal static class NamespaceAnchor
    {
    }
}
