// Stands in for the missing HyperlinkHelper: turns a chosen file path into the link target that the Setup link options call for.
// Only the plain form so far: the path is returned as chosen.
namespace LorraRex
{
    public static class HyperlinkHelper
    {
        public static string GetPath_TypeDependingOnSetup(string path)
        {
            return path;
        }
    }
}
