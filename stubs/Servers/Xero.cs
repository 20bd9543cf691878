// Stands in for Xero: the sign-in (login.xero.com authorise, identity.xero.com token; approves at once),
// the connections API and the accounting API (Accounts, Reports/TrialBalance, ManualJournals) over the
// organisations in data/xero/organisations.json; also the connection-cleanup function asked on workbook close.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LocalServers
{
    public class Xero
    {
        public const string LoginPrefix = "/xero/login/";
        public const string IdentityPrefix = "/xero/identity/";
        public const string ApiPrefix = "/xero/api/";
        public const string CleanupPrefix = "/cleanup/api/";
        private const decimal GSTRate = 0.15m;

        private readonly object gate = new object();
        private readonly JArray organisations;
        private readonly Dictionary<string, Ledger> ledgers = new Dictionary<string, Ledger>();
        private readonly string cleanupFile;
        private readonly Dictionary<string, string[]> codes = new Dictionary<string, string[]>();      // code -> challenge, redirect
        private readonly Dictionary<string, string> refreshTokens = new Dictionary<string, string>();  // refresh token -> auth event
        private readonly Dictionary<string, DateTime> accessTokens = new Dictionary<string, DateTime>();
        private readonly List<JObject> connections = new List<JObject>();

        public static void Register(LocalServer server, string folder)
        {
            Xero xero = new Xero(folder);
            server.Map("GET", LoginPrefix + "identity/connect/authorize", (c, r) => xero.Authorise(c));
            server.Map("POST", IdentityPrefix + "connect/token", (c, r) => xero.Token(c));
            server.Map("GET", ApiPrefix + "connections", (c, r) => xero.Connections(c));
            server.Map("DELETE", ApiPrefix + "connections/", (c, r) => xero.DeleteConnection(c, r));
            server.Map("GET", ApiPrefix + "api.xro/2.0/Accounts", (c, r) => xero.Accounts(c));
            server.Map("GET", ApiPrefix + "api.xro/2.0/Reports/TrialBalance", (c, r) => xero.TrialBalance(c));
            server.Map("PUT", ApiPrefix + "api.xro/2.0/ManualJournals", (c, r) => xero.ManualJournals(c));
            server.Map("GET", CleanupPrefix + "DeleteConnections", (c, r) => LocalServer.WriteText(c, 200, File.ReadAllText(xero.cleanupFile).Trim()));
        }

        public Xero(string folder)
        {
            organisations = (JArray)Ledger.Parse(File.ReadAllText(Path.Combine(folder, "organisations.json")))["Organisations"];
            foreach (JObject org in organisations)
                ledgers[(string)org["tenantId"]] = Ledger.FromJson(org);
            cleanupFile = Path.Combine(folder, "DeleteConnections.txt");
        }

        private void Authorise(HttpListenerContext context)
        {
            var query = context.Request.QueryString;
            string redirect = query["redirect_uri"];
            // The stub accepts only the PKCE flow with an S256 challenge, and its token step never
            // reads a client secret. Xero also offers the standard code flow, in which the token
            // request is authenticated with the client id and secret.
            if (query["response_type"] != "code" || string.IsNullOrEmpty(query["client_id"]) || string.IsNullOrEmpty(redirect) || query["code_challenge_method"] != "S256")
            {
                LocalServer.WriteText(context, 400, "invalid authorisation request");
                return;
            }
            string code = Guid.NewGuid().ToString("N");
            lock (gate)
                codes[code] = new[] { query["code_challenge"], redirect };
            context.Response.Redirect(redirect + "?code=" + code + "&state=" + Uri.EscapeDataString(query["state"] ?? ""));
        }

        private void Token(HttpListenerContext context)
        {
            var form = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd());
            string authEvent;
            lock (gate)
            {
                if (form["grant_type"] == "authorization_code" && codes.TryGetValue(form["code"] ?? "", out string[] pending))
                {
                    codes.Remove(form["code"]);
                    string challenge = Convert.ToBase64String(SHA256.Create().ComputeHash(Encoding.ASCII.GetBytes(form["code_verifier"] ?? ""))).Replace("+", "-").Replace("/", "_").Replace("=", "");
                    if (challenge != pending[0] || form["redirect_uri"] != pending[1])
                    {
                        LocalServer.WriteText(context, 400, "{\"error\":\"invalid_grant\"}", "application/json");
                        return;
                    }
                    // The user approves every organisation: those not yet connected are connected in this sign-in.
                    authEvent = Guid.NewGuid().ToString();
                    foreach (JObject org in organisations)
                        if (!connections.Any(c => (string)c["tenantId"] == (string)org["tenantId"]))
                            connections.Add(new JObject { ["id"] = Guid.NewGuid().ToString(), ["authEventId"] = authEvent, ["tenantId"] = org["tenantId"], ["tenantType"] = "ORGANISATION", ["tenantName"] = org["tenantName"] });
                }
                else if (form["grant_type"] == "refresh_token" && refreshTokens.TryGetValue(form["refresh_token"] ?? "", out authEvent))
                    refreshTokens.Remove(form["refresh_token"]);
                else
                {
                    LocalServer.WriteText(context, 400, "{\"error\":\"invalid_grant\"}", "application/json");
                    return;
                }
                string refresh = Guid.NewGuid().ToString("N");
                // A refresh token here stays valid until it is used, with no expiry. Xero's
                // refresh tokens expire after 60 days unused.
                refreshTokens[refresh] = authEvent;
                string access = Jwt(new JObject { ["authentication_event_id"] = authEvent, ["client_id"] = form["client_id"], ["exp"] = DateTimeOffset.UtcNow.AddMinutes(30).ToUnixTimeSeconds() });
                accessTokens[access] = DateTime.UtcNow.AddMinutes(30);
                LocalServer.WriteText(context, 200, new JObject { ["access_token"] = access, ["expires_in"] = 1800, ["token_type"] = "Bearer", ["refresh_token"] = refresh }.ToString(), "application/json");
            }
        }

        private static string Jwt(JObject payload)
        {
            Func<string, string> b64 = s => Convert.ToBase64String(Encoding.UTF8.GetBytes(s)).Replace("+", "-").Replace("/", "_").Replace("=", "");
            // The third part is the base64url text of a random GUID, not a signature. Xero's
            // access tokens are JWTs actually signed with RS256, so code that verifies the
            // signature would fail on these tokens.
            return b64("{\"alg\":\"RS256\",\"typ\":\"JWT\"}") + "." + b64(payload.ToString(Formatting.None)) + "." + b64(Guid.NewGuid().ToString());
        }

        private bool Authorised(HttpListenerContext context)
        {
            string header = context.Request.Headers["Authorization"] ?? "";
            lock (gate)
                if (header.StartsWith("Bearer ") && accessTokens.TryGetValue(header.Substring(7), out DateTime expiry) && expiry > DateTime.UtcNow)
                    return true;
            LocalServer.WriteText(context, 401, "{\"Title\":\"Unauthorized\"}", "application/json");
            return false;
        }

        /// <summary>The organisation named by xero-tenant-id, when it is connected.</summary>
        private JObject Tenant(HttpListenerContext context)
        {
            if (!Authorised(context))
                return null;
            string tenantId = context.Request.Headers["xero-tenant-id"];
            lock (gate)
                if (connections.Any(c => (string)c["tenantId"] == tenantId))
                    return organisations.Cast<JObject>().First(o => (string)o["tenantId"] == tenantId);
            LocalServer.WriteText(context, 403, "{\"Title\":\"Forbidden\",\"Detail\":\"AuthenticationUnsuccessful\"}", "application/json");
            return null;
        }

        private void Connections(HttpListenerContext context)
        {
            if (!Authorised(context))
                return;
            string authEvent = context.Request.QueryString["authEventId"];
            lock (gate)
                LocalServer.WriteText(context, 200, new JArray(connections.Where(c => authEvent == null || (string)c["authEventId"] == authEvent)).ToString(), "application/json");
        }

        private void DeleteConnection(HttpListenerContext context, string id)
        {
            if (!Authorised(context))
                return;
            lock (gate)
            {
                if (connections.RemoveAll(c => (string)c["id"] == id) == 0)
                {
                    LocalServer.WriteText(context, 404, "no such connection");
                    return;
                }
            }
            context.Response.StatusCode = 204;
        }

        private void Accounts(HttpListenerContext context)
        {
            JObject org = Tenant(context);
            if (org == null)
                return;
            // A fresh AccountID is generated on every call, so the same account gets a different
            // id each time. In Xero an account keeps one AccountID. Status is always ACTIVE here,
            // even though Xero also reports archived accounts.
            var accounts = new JArray(((JArray)org["Accounts"]).Select(a => new JObject { ["AccountID"] = Guid.NewGuid().ToString(), ["Code"] = a["Code"], ["Name"] = a["Name"], ["Status"] = "ACTIVE", ["Type"] = a["Class"], ["TaxType"] = a["TaxType"] }));
            LocalServer.WriteText(context, 200, new JObject { ["Status"] = "OK", ["Accounts"] = accounts }.ToString(), "application/json");
        }

        private static bool IsProfitAndLoss(JObject org, string code)
        {
            string cls = (string)org["Accounts"].FirstOrDefault(a => (string)a["Code"] == code)?["Class"];
            return cls == "REVENUE" || cls == "EXPENSE" || cls == "DIRECTCOSTS" || cls == "OTHERINCOME";
        }

        private void TrialBalance(HttpListenerContext context)
        {
            JObject org = Tenant(context);
            if (org == null)
                return;
            if (!DateTime.TryParseExact(context.Request.QueryString["date"] ?? "", "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
            {
                LocalServer.WriteText(context, 400, "{\"Message\":\"date must be yyyy-MM-dd\"}", "application/json");
                return;
            }
            var balances = ledgers[(string)org["tenantId"]].Balances(date, code => IsProfitAndLoss(org, code));
            Func<decimal, string> text = v => v == 0 ? "" : v.ToString("0.00", CultureInfo.InvariantCulture);
            var rows = new JArray { new JObject { ["RowType"] = "Header", ["Cells"] = new JArray("Account", "Debit", "Credit", "YTD Debit", "YTD Credit").ToCellArray() } };
            foreach (var section in new[] { "Revenue", "Expenses", "Assets", "Liabilities", "Equity" })
            {
                var sectionRows = new JArray();
                foreach (JObject acc in org["Accounts"])
                {
                    string code = (string)acc["Code"];
                    if (!balances.TryGetValue(code, out decimal balance) || balance == 0 || SectionOf((string)acc["Class"]) != section)
                        continue;
                    decimal debit = balance > 0 ? balance : 0, credit = balance < 0 ? -balance : 0;
                    sectionRows.Add(new JObject { ["RowType"] = "Row", ["Cells"] = new JArray($"{acc["Name"]} ({code})", text(debit), text(credit), text(debit), text(credit)).ToCellArray() });
                }
                rows.Add(new JObject { ["RowType"] = "Section", ["Title"] = section, ["Rows"] = sectionRows });
            }
            var report = new JObject { ["ReportID"] = "TrialBalance", ["ReportName"] = "Trial Balance", ["ReportDate"] = date.ToString("d MMMM yyyy", CultureInfo.InvariantCulture), ["Rows"] = rows };
            LocalServer.WriteText(context, 200, new JObject { ["Status"] = "OK", ["Reports"] = new JArray(report) }.ToString(), "application/json");
        }

        private static string SectionOf(string cls)
        {
            switch (cls)
            {
                case "REVENUE": case "OTHERINCOME": return "Revenue";
                case "EXPENSE": case "DIRECTCOSTS": return "Expenses";
                case "BANK": case "CURRENT": case "FIXED": return "Assets";
                case "CURRLIAB": case "LIABILITY": return "Liabilities";
                default: return "Equity";
            }
        }

        /// <summary>A draft journal is checked as Xero checks it (balances, has a narration, known codes) and posted to the ledger.</summary>
        private void ManualJournals(HttpListenerContext context)
        {
            JObject org = Tenant(context);
            if (org == null)
                return;
            string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
            JObject journal;
            try { journal = Ledger.Parse(body); }
            catch (JsonException ex) { LocalServer.WriteText(context, 400, ValidationError(ex.Message), "application/json"); return; }
            var posting = new List<Tuple<string, decimal>>();
            decimal total = 0;
            foreach (JObject line in (JArray)journal["JournalLines"] ?? new JArray())
            {
                string code = (string)line["AccountCode"];
                JToken account = org["Accounts"].FirstOrDefault(a => (string)a["Code"] == code);
                if (account == null)
                {
                    LocalServer.WriteText(context, 400, ValidationError("Account code '" + code + "' is not a valid code for this document."), "application/json");
                    return;
                }
                decimal amount = (decimal)line["LineAmount"];
                string taxType = (string)line["TaxType"] ?? (string)account["TaxType"];
                // Tax is split out only for Inclusive journals, at the fixed 15% rate whatever the
                // tax type; for example, an Inclusive line of 115.00 posts 100.00 to its account
                // and 15.00 to the GST account. Xero takes the rate from each line's tax type and,
                // for Exclusive amounts, adds tax on top. Here an Exclusive line posts no tax.
                decimal tax = taxType == "NONE" || (string)journal["LineAmountTypes"] != "Inclusive" ? 0 : Math.Round(amount * GSTRate / (1 + GSTRate), 2);
                posting.Add(Tuple.Create(code, amount - tax));
                if (tax != 0)
                    posting.Add(Tuple.Create((string)org["GSTAccount"], tax));
                total += amount;
            }
            if (posting.Count == 0 || total != 0 || string.IsNullOrWhiteSpace((string)journal["Narration"]) ||
                !DateTime.TryParseExact((string)journal["Date"] ?? "", "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
            {
                LocalServer.WriteText(context, 400, ValidationError("The journal must have a date and a narration, and its lines must balance."), "application/json");
                return;
            }
            // The journal reaches the ledger, and so the trial balance, whatever its Status. In
            // Xero a manual journal left as a draft stays out of reports until it is posted.
            ledgers[(string)org["tenantId"]].Post(date, posting);
            journal["ManualJournalID"] = Guid.NewGuid().ToString();
            LocalServer.WriteText(context, 200, new JObject { ["Status"] = "OK", ["ManualJournals"] = new JArray(journal) }.ToString(), "application/json");
        }

        private static string ValidationError(string message)
        {
            return new JObject { ["ErrorNumber"] = 10, ["Type"] = "ValidationException", ["Message"] = "A validation exception occurred", ["Elements"] = new JArray(new JObject { ["ValidationErrors"] = new JArray(new JObject { ["Message"] = message }) }) }.ToString();
        }
    }

    internal static class CellArray
    {
        public static JArray ToCellArray(this JArray values) => new JArray(values.Select(v => new JObject { ["Value"] = v }));
    }
}
