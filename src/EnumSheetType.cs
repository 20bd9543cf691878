// EnumSheetType: sheet and sheet-type names used by the Workbench (ToString gives the name).
namespace LorraRex
{
    public enum EnumSheetType
    {
        Workbench,
        Hidden,
        B3,
        B3o,
        B3t,
        C1,
        F1,
        H2,
        H3,
        L1,
        Link,
        N1,
        N2,
        O1,
        P1,
        P2,
        R1,
        V3
    }
}
