/*
 * Copies a report from AddressFrom to AddressTo, first by reading and re-saving it as a PDF, then
 * by an HTTP download. CopyFile updates each address only when its argument is non-empty. It then
 * calls CopyFile_Local and calls CopyFile_Web only if that returns false. The local step tries the
 * path as given, then prefixed with the workbook path, and after that second success it rewrites
 * AddressFrom to the path that worked.
 */
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace LorraRex
{
    public class FileCopier
    {
        public string AddressFrom { get; set; }
        public string AddressTo { get; set; }

        public bool CopyFile(string addressFrom = "", string addressTo = "")
        {
            // An empty argument keeps the address already stored in the property, so callers can
            // set the properties once and call CopyFile() with no arguments.
            AddressFrom = addressFrom == "" ? AddressFrom : addressFrom;
            AddressTo = addressTo == "" ? AddressTo : addressTo;

            // The OR short-circuits, so the web download runs only after both local attempts have
            // failed.
            return (CopyFile_Local()
                    || CopyFile_Web()
                );
        }

        public bool CopyFile_Local()
        {
            try
            {
                PdfDocument report = PdfReader.Open(AddressFrom);
                report.Save(AddressTo);
                return true;
            }
            catch
            {
                try
                {
                    // The second attempt treats AddressFrom as relative to the Path of
                    // AddinModule.CurrentInstance.wsWorkpapers.WB, joined with a forward slash.
                    string localAddress = $"{AddinModule.CurrentInstance.wsWorkpapers.WB.Path}/{AddressFrom}";
                    PdfDocument report = PdfReader.Open(localAddress);
                    report.Save(AddressTo);
                    // This is stored only after the save succeeds, so later reads of AddressFrom
                    // see the resolved path.
                    AddressFrom = localAddress;
                    return true;
                }
                catch
                {
                    return false;
                }
            }
        }

        public bool CopyFile_Web()
        {
            try
            {
                using (var client = new System.Net.WebClient())
                {
                    client.DownloadFile(AddressFrom, AddressTo);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
