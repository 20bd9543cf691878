// Stands in for Reckon One: its sign-in (authorise and token with the client secret; approves at once) and the
// R1 API (cashbooks, accounts, trial balance, tax groups, journals) over the books in data/reckon/books.json.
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
    public class Reckon
    {
        public const string IdentityPrefix = "/reckon/identity/";
        public const string ApiPrefix = "/reckon/api/R1/";

        private readonly object gate = new object();
        private readonly JArray books;
        private readonly Dictionary<string, Ledger> ledgers = new Dictionary<string, Ledger>();
        private readonly HashSet<string> codes = new HashSet<string>();
        private readonly HashSet<string> refreshTokens = new HashSet<string>();
        private readonly Dictionary<string, DateTime> accessTokens = new Dictionary<string, DateTime>();

        public static void Register(LocalServer server, string folder)
        {
            Reckon reckon = new Reckon(folder);
            server.Map("GET", IdentityPrefix + "connect/authorize", (c, r) => reckon.Authorise(c));
            server.Map("POST", IdentityPrefix + "connect/token", (c, r) => reckon.Token(c));
            server.Map("GET", ApiPrefix, (c, r) => reckon.Get(c, r.Split('/')));
            server.Map("POST", ApiPrefix, (c, r) => reckon.Post(c, r.Split('/')));
        }

        public Reckon(string folder)
        {
            books = (JArray)Ledger.Parse(File.ReadAllText(Path.Combine(folder, "books.json")))["Books"];
            foreach (JObject book in books)
                ledgers[(string)book["BookId"]] = Ledger.FromJson(book);
        }

        private void Authorise(HttpListenerContext context)
        {
            var query = context.Request.QueryString;
            string redirect = query["redirect_uri"];
            if (query["response_type"] != "code" || string.IsNullOrEmpty(query["client_id"]) || string.IsNullOrEmpty(redirect))
            {
                LocalServer.WriteText(context, 400, "invalid authorisation request");
                return;
            }
            string code = Guid.NewGuid().ToString("N");
            lock (gate)
                codes.Add(code);
            context.Response.Redirect(redirect + "?code=" + code + "&state=" + Uri.EscapeDataString(query["state"] ?? ""));
        }

        private void Token(HttpListenerContext context)
        {
            string basic = context.Request.Headers["Authorization"] ?? "";
            string client = basic.StartsWith("Basic ") ? Encoding.UTF8.GetString(Convert.FromBase64String(basic.Substring(6))) : "";
            var form = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd());
            lock (gate)
            {
                // A client counts as authenticated whenever the Basic header decodes to text with
                // a colon that is neither first nor last; any id and secret pass. Reckon One's
                // identity server, unlike this stub, checks the client id and secret it was
                // registered with.
                bool granted = client.IndexOf(':') > 0 && client.IndexOf(':') < client.Length - 1 &&
                    (form["grant_type"] == "authorization_code" && codes.Remove(form["code"] ?? "") ||
                     form["grant_type"] == "refresh_token" && refreshTokens.Remove(form["refresh_token"] ?? ""));
                if (!granted)
                {
                    LocalServer.WriteText(context, 400, "{\"error\":\"invalid_grant\"}", "application/json");
                    return;
                }
                string access = Guid.NewGuid().ToString("N"), refresh = Guid.NewGuid().ToString("N");
                accessTokens[access] = DateTime.UtcNow.AddHours(1);
                refreshTokens.Add(refresh);
                LocalServer.WriteText(context, 200, new JObject { ["access_token"] = access, ["expires_in"] = 3600, ["token_type"] = "Bearer", ["refresh_token"] = refresh }.ToString(), "application/json");
            }
        }

        private bool Authorised(HttpListenerContext context)
        {
            string header = context.Request.Headers["Authorization"] ?? "";
            // Only the presence of a subscription key is checked, and any value is accepted.
            // Reckon One's API gateway rejects a key that is not a valid subscription.
            if (!string.IsNullOrEmpty(context.Request.Headers["Ocp-Apim-Subscription-Key"]))
                lock (gate)
                    if (header.StartsWith("Bearer ") && accessTokens.TryGetValue(header.Substring(7), out DateTime expiry) && expiry > DateTime.UtcNow)
                        return true;
            LocalServer.WriteText(context, 401, "{\"statusCode\":401,\"message\":\"Access denied\"}", "application/json");
            return false;
        }

        private JObject Book(HttpListenerContext context, string id)
        {
            JObject book = books.Cast<JObject>().FirstOrDefault(b => (string)b["BookId"] == id);
            if (book == null)
                LocalServer.WriteText(context, 404, "{\"message\":\"Book not found\"}", "application/json");
            return book;
        }

        // GET cashbooks | {book}/accounts | {book}/taxgroups/{date}
        private void Get(HttpListenerContext context, string[] path)
        {
            if (!Authorised(context))
                return;
            if (path.Length == 1 && path[0] == "cashbooks")
            {
                LocalServer.WriteText(context, 200, new JArray(books.Select(b => new JObject { ["BookId"] = b["BookId"], ["BookName"] = b["BookName"] })).ToString(), "application/json");
                return;
            }
            JObject book = Book(context, path[0]);
            if (book == null)
                return;
            if (path.Length == 2 && path[1] == "accounts")
                LocalServer.WriteText(context, 200, book["Accounts"].ToString(), "application/json");
            else if (path.Length == 3 && path[1] == "taxgroups")
                LocalServer.WriteText(context, 200, new JArray(book["TaxGroups"].Select(g => new JObject { ["ID"] = g["ID"], ["Name"] = g["Name"], ["Rate"] = g["Rate"] })).ToString(), "application/json");
            else
                LocalServer.WriteText(context, 404, "not found");
        }

        // POST {book}/reports/trialbalance/false | {book}/journals; the bodies are read leniently, as the code writes them.
        private void Post(HttpListenerContext context, string[] path)
        {
            if (!Authorised(context))
                return;
            JObject book = Book(context, path[0]);
            if (book == null)
                return;
            JObject body;
            try { body = Ledger.Parse(new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd()); }
            catch (JsonException ex) { LocalServer.WriteText(context, 400, new JObject { ["message"] = ex.Message }.ToString(), "application/json"); return; }
            if (path.Length == 4 && path[1] == "reports" && path[2] == "trialbalance")
                TrialBalance(context, book, body);
            else if (path.Length == 2 && path[1] == "journals")
                Journal(context, book, body);
            else
                LocalServer.WriteText(context, 404, "not found");
        }

        private static readonly string[] TypeNames = { "", "Assets", "Liabilities", "Equity", "Income", "CostOfSales", "Expenses" };

        private void TrialBalance(HttpListenerContext context, JObject book, JObject body)
        {
            if (!DateTime.TryParseExact((string)body.SelectToken("PeriodFilter.EndDay") ?? "", "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
            {
                LocalServer.WriteText(context, 400, "{\"message\":\"EndDay must be yyyy-MM-dd\"}", "application/json");
                return;
            }
            var accounts = book["Accounts"].ToDictionary(a => (string)a["AccountCode"], a => (int)a["AccountType"]);
            var balances = ledgers[(string)book["BookId"]].Balances(date, code => accounts.TryGetValue(code, out int type) && type >= 4);
            var data = new JObject();
            foreach (JObject acc in book["Accounts"])
            {
                string code = (string)acc["AccountCode"];
                if (!balances.TryGetValue(code, out decimal balance) || balance == 0)
                    continue;
                string group = TypeNames[(int)acc["AccountType"]];
                if (data[group] == null)
                    data[group] = new JArray();
                ((JArray)data[group]).Add(new JObject { ["Code"] = code, ["Name"] = acc["Name"], ["Debit"] = balance > 0 ? balance : 0, ["Credit"] = balance < 0 ? -balance : 0 });
            }
            LocalServer.WriteText(context, 200, new JObject { ["ReportName"] = "Trial Balance", ["EndDay"] = date.ToString("yyyy-MM-dd"), ["ReportData"] = data }.ToString(), "application/json");
        }

        /// <summary>A journal is checked (a summary, a date, known accounts and tax groups, debits equal to credits) and posted to the book.</summary>
        private void Journal(HttpListenerContext context, JObject book, JObject journal)
        {
            var posting = new List<Tuple<string, decimal>>();
            decimal total = 0;
            string error = null;
            foreach (JObject line in (JArray)journal["Transactions"] ?? new JArray())
            {
                JToken account = book["Accounts"].FirstOrDefault(a => (string)a["Id"] == (string)line["AccountingCategoryId"]);
                decimal sign = line["Debit"] != null ? 1 : -1;
                decimal net = (decimal?)(line["Debit"] ?? line["Credit"]) ?? 0, tax = (decimal?)line["TaxAmount"] ?? 0;
                if (account == null)
                    error = "Unknown account " + line["AccountingCategoryId"];
                else if (tax != 0 && !book["TaxGroups"].Any(g => (string)g["ID"] == (string)line["TaxGroupID"]))
                    error = "Unknown tax group " + line["TaxGroupID"];
                else
                {
                    posting.Add(Tuple.Create((string)account["AccountCode"], sign * net));
                    if (tax != 0)
                        posting.Add(Tuple.Create((string)book["GSTAccount"], sign * tax));
                    total += sign * (net + tax);
                }
            }
            if (error == null && (posting.Count == 0 || total != 0 || string.IsNullOrWhiteSpace((string)journal["Summary"])))
                error = "The journal must have a summary and its debits must equal its credits.";
            if (error == null && !DateTime.TryParseExact((string)journal["JournalDate"] ?? "", "MM/dd/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out _))
                error = "JournalDate must be MM/dd/yyyy.";
            if (error != null)
            {
                LocalServer.WriteText(context, 400, new JObject { ["message"] = error }.ToString(), "application/json");
                return;
            }
            ledgers[(string)book["BookId"]].Post(DateTime.ParseExact((string)journal["JournalDate"], "MM/dd/yyyy", CultureInfo.InvariantCulture), posting);
            LocalServer.WriteText(context, 201, new JObject { ["Id"] = Guid.NewGuid().ToString() }.ToString(), "application/json");
        }
    }
}
