// Stands in for the online sheet store: GET /sheets2026/<FileName> returns a template workbook kept in data/sheets2026.
using System.IO;
using System.Net;

namespace LocalServers
{
    public static class SheetStore
    {
        public const string Prefix = "/sheets2026/";

        public static void Register(LocalServer server, string folder)
        {
            server.Map("GET", Prefix, (context, fileName) => Serve(context, folder, fileName));
        }

        private static void Serve(HttpListenerContext context, string folder, string fileName)
        {
            string path = Path.Combine(folder, fileName);
            if (fileName == "" || fileName.IndexOfAny(new[] { '/', '\\' }) >= 0 || fileName.Contains("..") || !File.Exists(path))
            {
                LocalServer.WriteText(context, 404, "no such sheet: " + fileName);
                return;
            }
            LocalServer.WriteBytes(context, 200, File.ReadAllBytes(path), "application/vnd.ms-excel.sheet.macroEnabled.12");
        }
    }
}
