// FYI_SearchDataConverter: reads back the remembered FYI search saved in
// Supporting Docs!rSupportLink as
// "FYIclienttext:{text},FYIcabinet:{id},FYIclientids:{id.id...},FYIsearchtext:{text}".
using System.Collections.Generic;

namespace LorraRex
{
    public class FYI_SearchDataConverter
    {
        public string ClientSearchText { get; set; }
        public int? CabinetID { get; set; }
        public List<int> ClientIDList { get; set; }
        public string SearchText { get; set; }

        /// <summary>
        /// E.g. "FYIclienttext:Smith,FYIcabinet:5,FYIclientids:12.40,FYIsearchtext:tax" gives
        /// "Smith", 5, [12, 40] and "tax"; a non-numeric cabinet gives null, and non-numeric ids
        /// are skipped.
        /// </summary>
        public FYI_SearchDataConverter(string saved)
        {
            ClientSearchText = Between(saved, "FYIclienttext:", ",FYIcabinet:");
            string cabinet = Between(saved, ",FYIcabinet:", ",FYIclientids:");
            int cabinetId;
            CabinetID = int.TryParse(cabinet, out cabinetId) ? cabinetId : (int?)null;
            ClientIDList = new List<int>();
            foreach (string id in Between(saved, ",FYIclientids:", ",FYIsearchtext:").Split('.'))
            {
                int clientId;
                if (int.TryParse(id, out clientId)) ClientIDList.Add(clientId);
            }
            // The search text is read with no end key, so it runs to the end of the string even if
            // it contains commas.
            SearchText = Between(saved, ",FYIsearchtext:", null);
        }

        /// <summary>
        /// A missing start key gives ""; the end key is sought only after the start, and a missing
        /// or null end key takes the rest of the text.
        /// </summary>
        private static string Between(string text, string startKey, string endKey)
        {
            int start = text.IndexOf(startKey);
            if (start < 0) return "";
            start += startKey.Length;
            int end = endKey == null ? -1 : text.IndexOf(endKey, start);
            return end < 0 ? text.Substring(start) : text.Substring(start, end - start);
        }
    }
}
