// Stands in for the accounting services' books (Xero, Reckon One): ledger lines kept per organisation,
// balances computed for a date (profit and loss from the start of that financial year, earlier years'
// profit in retained earnings), journals posted as further lines.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LocalServers
{
    public class Ledger
    {
        private readonly object gate = new object();
        private readonly List<Tuple<DateTime, string, decimal>> lines = new List<Tuple<DateTime, string, decimal>>();

        public int YearEndMonth = 3;
        public string RetainedEarnings;
        public string GSTAccount;

        /// <summary>JSON read as written: dates stay text, and single quotes and bare keys are accepted.</summary>
        public static JObject Parse(string json)
        {
            return JsonConvert.DeserializeObject<JObject>(json, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
        }

        /// <summary>Reads [{"Date":"yyyy-MM-dd","Lines":[{"Code":..,"Amount":..}]}] (debits positive).</summary>
        public static Ledger FromJson(JObject org)
        {
            var ledger = new Ledger
            {
                YearEndMonth = (int)org["YearEndMonth"],
                RetainedEarnings = (string)org["RetainedEarnings"],
                GSTAccount = (string)org["GSTAccount"]
            };
            foreach (JObject journal in (JArray)org["Ledger"])
            {
                DateTime date = DateTime.ParseExact((string)journal["Date"], "yyyy-MM-dd", CultureInfo.InvariantCulture);
                ledger.Post(date, ((JArray)journal["Lines"]).Select(l => Tuple.Create((string)l["Code"], (decimal)l["Amount"])));
            }
            return ledger;
        }

        public void Post(DateTime date, IEnumerable<Tuple<string, decimal>> journalLines)
        {
            lock (gate)
                foreach (var line in journalLines)
                    lines.Add(Tuple.Create(date.Date, line.Item1, line.Item2));
        }

        public DateTime YearStart(DateTime date)
        {
            DateTime start = new DateTime(date.Year, YearEndMonth, 1).AddMonths(1);
            return start > date ? start.AddYears(-1) : start;
        }

        /// <summary>Balance of each account at the end of the date; isProfitAndLoss tells which accounts restart each year.</summary>
        public Dictionary<string, decimal> Balances(DateTime date, Func<string, bool> isProfitAndLoss)
        {
            DateTime start = YearStart(date);
            var balances = new Dictionary<string, decimal>();
            lock (gate)
                foreach (var line in lines.Where(l => l.Item1 <= date.Date))
                {
                    string code = isProfitAndLoss(line.Item2) && line.Item1 < start ? RetainedEarnings : line.Item2;
                    balances.TryGetValue(code, out decimal sum);
                    balances[code] = sum + line.Item3;
                }
            return balances;
        }
    }
}
