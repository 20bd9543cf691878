// The static ExcelFunctions (imported with `using static` by RollForwardV2
// and RollForwardWorkbench; no member of it is used there).
namespace LorraRex
{
    public static class ExcelFunctions
    {
    }
}
