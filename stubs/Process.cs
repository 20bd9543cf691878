// Stand-in for System.Diagnostics.Process, compiled into the add-in.
// Mono cannot open an address with Process.Start(url): an http(s) address goes to the
// program named by $BROWSER (the browser stand-in); everything else goes to the real Process.
extern alias sys;
using System.Linq;

namespace System.Diagnostics
{
    internal static class Process
    {
        public static sys::System.Diagnostics.Process Start(string fileName)
        {
            string browser = Environment.GetEnvironmentVariable("BROWSER");
            if (!string.IsNullOrEmpty(browser) &&
                (fileName.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || fileName.StartsWith("https://", StringComparison.OrdinalIgnoreCase)))
            {
                var info = new sys::System.Diagnostics.ProcessStartInfo(browser, "\"" + fileName.Replace("\"", "%22") + "\"") { UseShellExecute = false };
                return sys::System.Diagnostics.Process.Start(info);
            }
            return sys::System.Diagnostics.Process.Start(fileName);
        }

        public static sys::System.Diagnostics.Process[] GetProcessesByName(string processName)
            => sys::System.Diagnostics.Process.GetProcessesByName(processName);
    }
}
