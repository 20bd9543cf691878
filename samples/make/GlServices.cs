// Additions for the accounting services (Xero, Reckon One): the hidden rR_ClientGuid cell that keeps the connected
// organisation.
using ClosedXML.Excel;

namespace SamplesMake
{
    public static class GlServices
    {
        public static void Extend(XLWorkbook wb)
        {
            IXLWorksheet hidden = wb.Worksheet("Hidden");
            hidden.Cell("BA60").Value = "rR_ClientGuid";
            hidden.DefinedNames.Add("rR_ClientGuid", "'Hidden'!$BB$60");
        }
    }
}
