// HyperlinkHelper: turns a chosen file path into the link target that Setup's link option
// (rRelativeAbsoluteLink, in the rHyperlinkOption row shown for links) calls for: "Relative" gives the path relative to
// the workpaper's folder, as Excel resolves relative hyperlinks (FileCopier reads such paths against WB.Path);
// anything else, or a path on another drive, keeps the path as chosen.
using System;
using System.IO;

namespace LorraRex
{
    public static class HyperlinkHelper
    {
        public static string GetPath_TypeDependingOnSetup(string path)
        {
            string folder = AddinModule.CurrentInstance.wsWorkpapers.WB.Path;
            if (new EWSBaseSheet("Setup").GetRangeValue("rRelativeAbsoluteLink") != "Relative" || folder == "" || !Path.IsPathRooted(path))
                return path;
            Uri relative = new Uri(folder.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar).MakeRelativeUri(new Uri(path));
            return relative.IsAbsoluteUri ? path : Uri.UnescapeDataString(relative.OriginalString).Replace('/', Path.DirectorySeparatorChar);
        }
    }
}
