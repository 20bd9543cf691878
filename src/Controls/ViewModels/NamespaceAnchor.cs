// A type, so that the namespace LorraRex.Controls.ViewModels exists for the file that imports it (and uses nothing from it).
namespace LorraRex.Controls.ViewModels
{
    internal static class NamespaceAnchor
    {
    }
}
