// The section status enum; its values match EnumSheetStatus, as both are compared with the stored SheetStatus.
namespace LorraRex
{
    public enum EnumSectionStatus
    {
        not_started = 1,
        in_progress = 2,
        needs_review = 3,
        rework_required = 4,
        level1_review = 5,
        level2_review = 6,
        complete = 7,
        not_applicable = 8
    }
}
