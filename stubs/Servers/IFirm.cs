// Stands in for a firm's iFirm site (the address in the workpaper's Setup!iFirmSiteURL): its OAuth 2 server
// (authorise approves at once and redirects with a code; token with the client's Basic credentials, code and
// refresh grants), the WorkPaperIntegration API over the clients in data/ifirm/clients.json (contacts, ledgers by
// contact and year, chart of accounts with balances and quantities computed from stored lines, transactions) and
// the workpaper status update.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LocalServers
{
    public class IFirm
    {
        private const int TokenSeconds = 3600;

        private readonly object gate = new object();
        private readonly JArray clients;
        private readonly Dictionary<int, Ledger> amounts = new Dictionary<int, Ledger>();     // client id -> ledger lines (amounts)
        private readonly Dictionary<int, Ledger> quantities = new Dictionary<int, Ledger>();  // client id -> ledger lines (quantities)
        private readonly Dictionary<string, string> codes = new Dictionary<string, string>(); // code -> redirect address
        private readonly HashSet<string> refreshTokens = new HashSet<string>();
        private readonly Dictionary<string, DateTime> accessTokens = new Dictionary<string, DateTime>();
        private readonly List<JObject> transactions = new List<JObject>();
        private readonly Dictionary<string, JObject> workpapers = new Dictionary<string, JObject>();

        public static void Register(LocalServer server, string folder)
        {
            IFirm ifirm = new IFirm(folder);
            server.Map("GET", "/oauth2/api/Authorise/", (c, r) => ifirm.Authorise(c));
            server.Map("GET", "/oauth2/api/Index/", (c, r) => LocalServer.WriteText(c, 200, "<html><body>Signed in to iFirm.</body></html>", "text/html; charset=utf-8"));
            server.Map("POST", "/oauth2/api/Token/", (c, r) => ifirm.Token(c));
            server.Map("GET", "/ledgers/api/WorkPaperIntegration/", (c, r) => ifirm.Get(c, r));
            server.Map("POST", "/ledgers/api/WorkPaperIntegration/Transaction", (c, r) => ifirm.Transaction(c));
            server.Map("POST", "/inside/api/WorkpaperIntegration/UpdateWorkpaper", (c, r) => ifirm.UpdateWorkpaper(c));
        }

        public IFirm(string folder)
        {
            clients = (JArray)Ledger.Parse(File.ReadAllText(Path.Combine(folder, "clients.json")))["Clients"];
            foreach (JObject client in clients)
            {
                amounts[(int)client["id"]] = Ledger.FromJson(client);
                Ledger counted = new Ledger { YearEndMonth = (int)client["YearEndMonth"], RetainedEarnings = (string)client["RetainedEarnings"] };
                foreach (JObject journal in (JArray)client["Ledger"])
                    counted.Post(DateTime.ParseExact((string)journal["Date"], "yyyy-MM-dd", CultureInfo.InvariantCulture),
                        journal["Lines"].Select(l => Tuple.Create((string)l["Code"], (decimal?)l["Quantity"] ?? 0)));
                quantities[(int)client["id"]] = counted;
            }
        }

        private void Authorise(HttpListenerContext context)
        {
            var query = context.Request.QueryString;
            string redirect = query["redirect_uri"];
            // Only the presence of client_id is checked, and any value passes. An OAuth 2 server
            // (RFC 6749) instead rejects an unregistered client_id and shows the user a sign-in or
            // consent step before it issues a code.
            if (query["response_type"] != "code" || string.IsNullOrEmpty(query["client_id"]) || string.IsNullOrEmpty(redirect))
            {
                LocalServer.WriteText(context, 400, "invalid authorisation request");
                return;
            }
            string code = Guid.NewGuid().ToString("N");
            lock (gate)
                codes[code] = redirect;
            context.Response.Redirect(redirect + (redirect.Contains("?") ? "&" : "?") + "code=" + code);
        }

        private void Token(HttpListenerContext context)
        {
            string basic = context.Request.Headers["Authorization"] ?? "";
            string client = basic.StartsWith("Basic ") ? Encoding.UTF8.GetString(Convert.FromBase64String(basic.Substring(6))) : "";
            var form = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd());
            lock (gate)
            {
                // Any Basic credentials pass if text stands on both sides of the first colon. A
                // code is tied only to its redirect address, not to a client, and it never
                // expires. An OAuth 2 server (RFC 6749) instead authenticates the client and binds
                // each short-lived code to the client it was issued to.
                bool granted = client.IndexOf(':') > 0 && client.IndexOf(':') < client.Length - 1 &&
                    (form["grant_type"] == "authorization_code" && codes.TryGetValue(form["code"] ?? "", out string redirect) && redirect == form["redirect_uri"] && codes.Remove(form["code"]) ||
                     form["grant_type"] == "refresh_token" && refreshTokens.Remove(form["refresh_token"] ?? ""));
                if (!granted)
                {
                    LocalServer.WriteText(context, 400, "{\"error\":\"invalid_grant\"}", "application/json");
                    return;
                }
                string access = Guid.NewGuid().ToString("N"), refresh = Guid.NewGuid().ToString("N");
                accessTokens[access] = DateTime.UtcNow.AddSeconds(TokenSeconds);
                refreshTokens.Add(refresh);
                LocalServer.WriteText(context, 200, new JObject { ["access_token"] = access, ["token_type"] = "bearer", ["expires_in"] = TokenSeconds, ["refresh_token"] = refresh }.ToString(), "application/json");
            }
        }

        private bool Authorised(HttpListenerContext context)
        {
            string header = context.Request.Headers["Authorization"] ?? "";
            lock (gate)
                if (header.StartsWith("Bearer ") && accessTokens.TryGetValue(header.Substring(7), out DateTime expiry) && expiry > DateTime.UtcNow)
                    return true;
            LocalServer.WriteText(context, 401, "{\"message\":\"Authorization has been denied for this request.\"}", "application/json");
            return false;
        }

        private static void Json(HttpListenerContext context, int status, JToken body)
        {
            LocalServer.WriteText(context, status, body.ToString(), "application/json");
        }

        /// <summary>The client owning a ledger id, and that ledger; null when the id is unknown.</summary>
        private Tuple<JObject, JObject> FindLedger(string ledgerId)
        {
            foreach (JObject client in clients)
                foreach (JObject ledger in client["Ledgers"])
                    if ((string)ledger["id"] == ledgerId)
                        return Tuple.Create(client, ledger);
            return null;
        }

        // GET Contacts | Ledgers?contactId=&year= | ledgerchartofaccounts?ledgerId=
        private void Get(HttpListenerContext context, string rest)
        {
            if (!Authorised(context))
                return;
            var query = context.Request.QueryString;
            switch (rest)
            {
                case "Contacts":
                    Json(context, 200, new JObject { ["data"] = new JArray(clients.Select(c => new JObject { ["id"] = c["id"], ["name"] = c["name"] })) });
                    break;
                case "Ledgers":
                    JObject owner = clients.Cast<JObject>().FirstOrDefault(c => (string)c["id"] == query["contactId"]);
                    if (owner == null)
                    {
                        Json(context, 400, new JObject { ["message"] = "Invalid ID provided for contact" });
                        return;
                    }
                    Json(context, 200, new JObject { ["data"] = new JArray(owner["Ledgers"].Where(l => (string)l["year"] == query["year"]).Select(l => new JObject { ["id"] = l["id"], ["name"] = l["name"] })) });
                    break;
                case "ledgerchartofaccounts":
                    Chart(context, query["ledgerId"] ?? "");
                    break;
                default:
                    LocalServer.WriteText(context, 404, "not found");
                    break;
            }
        }

        /// <summary>Each account's balance and quantity at the ledger's year end and a year before (profit and loss accounts restart each year).</summary>
        private void Chart(HttpListenerContext context, string ledgerId)
        {
            var found = FindLedger(ledgerId);
            if (found == null)
            {
                Json(context, 400, new JObject { ["message"] = "Invalid ID provided for ledger" });
                return;
            }
            JObject client = found.Item1;
            int id = (int)client["id"];
            DateTime yearEnd = new DateTime((int)found.Item2["year"], (int)client["YearEndMonth"], 1).AddMonths(1).AddDays(-1);
            Func<string, bool> isProfitAndLoss = code => (bool?)client["Accounts"].FirstOrDefault(a => (string)a["accountCode"] == code)?["profitAndLoss"] ?? false;
            var balance = amounts[id].Balances(yearEnd, isProfitAndLoss);
            var lastYearBalance = amounts[id].Balances(yearEnd.AddYears(-1), isProfitAndLoss);
            var quantity = quantities[id].Balances(yearEnd, isProfitAndLoss);
            var lastYearQuantity = quantities[id].Balances(yearEnd.AddYears(-1), isProfitAndLoss);
            Func<Dictionary<string, decimal>, string, decimal> at = (values, code) => values.TryGetValue(code, out decimal v) ? v : 0;
            var data = new JArray(client["Accounts"].Select(a => (string)a["accountCode"]).Select(code => new JObject
            {
                ["accountCode"] = code,
                ["description"] = client["Accounts"].First(a => (string)a["accountCode"] == code)["description"],
                ["balance"] = at(balance, code),
                ["quantity"] = (int)at(quantity, code),
                ["lastYearBalance"] = at(lastYearBalance, code),
                ["lastYearQuantity"] = (int)at(lastYearQuantity, code),
                ["gstType"] = client["Accounts"].First(a => (string)a["accountCode"] == code)["gstType"]
            }));
            Json(context, 200, new JObject { ["data"] = data });
        }

        private static JObject ReadBody(HttpListenerContext context, out string error)
        {
            error = null;
            try { return Ledger.Parse(new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd()); }
            catch (JsonException ex) { error = ex.Message; return null; }
        }

        /// <summary>
        /// A journal is checked (a known ledger and accounts, dd/MM/yyyy dates, amounts that balance) and its lines posted
        /// to the client's ledger, tax to the GST account; the transaction is kept with its Post (ledger) or draft flag.
        /// </summary>
        private void Transaction(HttpListenerContext context)
        {
            if (!Authorised(context))
                return;
            JObject body = ReadBody(context, out string error);
            if (body == null)
            {
                Json(context, 400, new JObject { ["message"] = "The request is invalid.", ["error"] = error });
                return;
            }
            var found = FindLedger((string)body["LedgerId"] ?? "");
            if (found == null)
            {
                Json(context, 400, new JObject { ["message"] = "Invalid ID provided for ledger" });
                return;
            }
            JObject client = found.Item1;
            var postAmounts = new List<Tuple<DateTime, string, decimal>>();
            var postQuantities = new List<Tuple<DateTime, string, decimal>>();
            decimal total = 0;
            foreach (JObject line in (JArray)body["TrialBalanceData"] ?? new JArray())
            {
                string code = (string)line["AccountCode"];
                if (!client["Accounts"].Any(a => (string)a["accountCode"] == code))
                    error = "Invalid account code " + code;
                else if (!DateTime.TryParseExact((string)line["Date"] ?? "", "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
                    error = "Date must be dd/MM/yyyy";
                else
                {
                    decimal amount = (decimal)line["Amount"], tax = (decimal?)line["TaxAmount"] ?? 0;
                    postAmounts.Add(Tuple.Create(date, code, amount - tax));
                    if (tax != 0)
                        postAmounts.Add(Tuple.Create(date, (string)client["GSTAccount"], tax));
                    postQuantities.Add(Tuple.Create(date, code, (decimal?)line["Quantity"] ?? 0));
                    total += amount;
                }
            }
            if (error == null && (postAmounts.Count == 0 || total != 0 || body["Post"]?.Type != JTokenType.Boolean))
                error = "The transaction needs Post and lines whose amounts balance.";
            if (error != null)
            {
                Json(context, 400, new JObject { ["message"] = error });
                return;
            }
            int id = (int)client["id"];
            foreach (var line in postAmounts)
                amounts[id].Post(line.Item1, new[] { Tuple.Create(line.Item2, line.Item3) });
            foreach (var line in postQuantities)
                quantities[id].Post(line.Item1, new[] { Tuple.Create(line.Item2, line.Item3) });
            lock (gate)
                transactions.Add(body);
            Console.WriteLine("iFirm transaction: ledger {0}, {1}, {2} lines", body["LedgerId"], (bool)body["Post"] ? "posted" : "draft", ((JArray)body["TrialBalanceData"]).Count);
            Json(context, 200, new JObject { ["id"] = transactions.Count });
        }

        /// <summary>Keeps a workpaper's status (by its card Id or its document FileId), 1 not started … 8 not applicable.</summary>
        private void UpdateWorkpaper(HttpListenerContext context)
        {
            if (!Authorised(context))
                return;
            JObject body = ReadBody(context, out string error);
            string key = body?["Id"] != null ? "card " + body["Id"] : body?["FileId"] != null ? "file " + body["FileId"] : null;
            int status = (int?)body?["StatusId"] ?? 0;
            if (key == null || status < 1 || status > 8 || body["Id"] != null && body["Id"].Type != JTokenType.Integer || body["FileId"] != null && body["FileId"].Type != JTokenType.Integer ||
                !DateTime.TryParse((string)body["StatusUpdatedDate"] ?? "", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out DateTime updated))
            {
                Json(context, 400, new JObject { ["message"] = "The request is invalid.", ["error"] = error });
                return;
            }
            lock (gate)
                workpapers[key] = body;
            Console.WriteLine("iFirm workpaper {0}: status {1}, updated {2:yyyy-MM-ddTHH:mm:ss}", key, status, updated);
            Json(context, 200, new JObject { ["success"] = true });
        }
    }
}
