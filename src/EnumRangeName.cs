// EnumRangeName: named ranges read and written by the Workbench (ToString gives the name).
namespace LorraRex
{
    public enum EnumRangeName
    {
        gstStatus,
        rIRDNoImport,
        rWBReviewed,
        rWBPrepared
    }
}
