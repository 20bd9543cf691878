// EnumConditionalRanges: Workbench ranges shown or hidden by condition (ToString gives the name).
namespace LorraRex
{
    public enum EnumConditionalRanges
    {
        rB2Items,
        rDItems,
        rHeadFoot,
        rWBItemsAll,
        rStatusUpdate
    }
}
