// WorkbookSheet: the values of the Hidden sheet's OnOff and MultiSheet columns.
namespace LorraRex
{
    public class WorkbookSheet
    {
        public static class OnOffEnum
        {
            public const int Off = 0;
            public const int On = 1;
        }

        public static class MultiSheetEnum
        {
            public const int Single = 0;
            public const int Multi = 1;
        }
    }
}
