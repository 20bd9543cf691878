// EnumRowType: the Workbench glyph of a row in use ("R", the checked box).
namespace LorraRex
{
    public enum EnumRowType
    {
        R
    }
}
