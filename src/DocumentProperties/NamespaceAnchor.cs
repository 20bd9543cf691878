// A type, so that the namespace LorraRex.DocumentProperties exists for the file that imports it (and uses nothing from it).
namespace LorraRex.DocumentProperties
{
    internal static class NamespaceAnchor
    {
    }
}
