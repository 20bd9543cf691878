// Stands in for FYI (document management): sign-in with the practice's access key and secret (a token),
// cabinets, client search, document search (by cabinet, clients and text, a page at a time), and download
// links to the stored files, over the documents listed in data/fyi/documents.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LocalServers
{
    public class Fyi
    {
        public const string Prefix = "/fyi/v1/";
        public const int PageSize = 20;

        private readonly string folder;
        private readonly JObject data;
        private readonly HashSet<string> tokens = new HashSet<string>();

        public static void Register(LocalServer server, string folder)
        {
            Fyi fyi = new Fyi(folder);
            server.Map("POST", Prefix + "auth/token", (c, r) => fyi.Token(c));
            server.Map("GET", Prefix, (c, r) => fyi.Get(c, r.Split('/')));
        }

        public Fyi(string folder)
        {
            this.folder = folder;
            data = JObject.Parse(File.ReadAllText(Path.Combine(folder, "documents.json")));
        }

        private void Token(HttpListenerContext context)
        {
            JObject body = JObject.Parse(new StreamReader(context.Request.InputStream).ReadToEnd());
            bool known = data["Credentials"].Any(c => (string)c["AccessKey"] == (string)body["accessKey"] && (string)c["AccessSecret"] == (string)body["accessSecret"]);
            if (!known)
            {
                LocalServer.WriteText(context, 401, "{\"message\":\"invalid access key or secret\"}", "application/json");
                return;
            }
            string token = Guid.NewGuid().ToString("N");
            lock (tokens) tokens.Add(token);
            Json(context, new JObject { ["token"] = token });
        }

        private void Get(HttpListenerContext context, string[] parts)
        {
            var query = context.Request.QueryString;
            if (parts[0] == "files" && parts.Length == 2)
            {
                JToken doc = data["Documents"].FirstOrDefault(d => (string)d["versionId"] == parts[1]);
                if (doc == null) { LocalServer.WriteText(context, 404, "no such version"); return; }
                LocalServer.WriteBytes(context, 200, File.ReadAllBytes(Path.Combine(folder, (string)doc["file"])), "application/octet-stream");
                return;
            }
            string auth = context.Request.Headers["Authorization"] ?? "";
            bool signedIn;
            lock (tokens) signedIn = auth.StartsWith("Bearer ") && tokens.Contains(auth.Substring(7));
            if (!signedIn) { LocalServer.WriteText(context, 401, "{\"message\":\"sign in first\"}", "application/json"); return; }

            string baseAddress = context.Request.Url.GetLeftPart(UriPartial.Authority) + Prefix;
            switch (parts[0])
            {
                case "cabinets":
                    Json(context, data["Cabinets"]);
                    break;
                case "clients":
                    string name = (query["search"] ?? "").ToLowerInvariant();
                    Json(context, new JArray(data["Clients"].Where(c => ((string)c["name"]).ToLowerInvariant().Contains(name))));
                    break;
                case "documents":
                    if (parts.Length == 3 && parts[2] == "download-link")
                    {
                        JToken version = data["Documents"].FirstOrDefault(d => (string)d["versionId"] == parts[1]);
                        if (version == null) { LocalServer.WriteText(context, 404, "no such version"); return; }
                        Json(context, new JObject { ["url"] = baseAddress + "files/" + parts[1] });
                        return;
                    }
                    int page = int.TryParse(query["page"], out page) && page > 0 ? page : 1;
                    string text = (query["search"] ?? "").ToLowerInvariant();
                    var clients = (query["clientIds"] ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
                    var found = data["Documents"].Where(d =>
                        (string.IsNullOrEmpty(query["cabinetId"]) || (string)d["cabinetId"] == query["cabinetId"]) &&
                        (clients.Count == 0 || clients.Contains((int)d["clientId"])) &&
                        ((string)d["name"]).ToLowerInvariant().Contains(text)).ToList();
                    var items = new JArray(found.Skip((page - 1) * PageSize).Take(PageSize).Select(d => new JObject
                    {
                        ["documentId"] = d["documentId"], ["versionId"] = d["versionId"], ["clientId"] = d["clientId"], ["cabinetId"] = d["cabinetId"],
                        ["name"] = d["name"], ["webUrl"] = baseAddress + "documents/" + d["documentId"] + "/view",
                    }));
                    Json(context, new JObject { ["page"] = page, ["total"] = found.Count, ["items"] = items });
                    break;
                default:
                    LocalServer.WriteText(context, 404, "not found");
                    break;
            }
        }

        private static void Json(HttpListenerContext context, JToken body)
        {
            LocalServer.WriteText(context, 200, body.ToString(Formatting.None), "application/json");
        }
    }
}
