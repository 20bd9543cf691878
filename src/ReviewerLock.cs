// The reviewer lock: the highest reviewer level unlocked in this session, and the level a status change needs.
namespace LorraRex
{
    public static class ReviewerLock
    {
        /// <summary>
        /// Highest reviewer level unlocked so far (0 = none). Level 3 is the Setup password (fPassword).
        /// </summary>
        public static int LevelUnlocked { get; private set; }

        /// <summary>
        /// Asks for a reviewer password of at least the required level and keeps the level it unlocks.
        /// </summary>
        public static void TryToUnlock(int requiredLevel)
        {
            using (frmReviewerPassword frm = new frmReviewerPassword(requiredLevel))
            {
                frm.ShowDialog();
                if (frm.LevelUnlocked > LevelUnlocked)
                    LevelUnlocked = frm.LevelUnlocked;
            }
        }

        /// <summary>
        /// Moving into or out of a review status needs that status's reviewer level, so the higher of the two applies.
        /// </summary>
        public static int GetMinimumReviewerLevelRequired(EnumSheetStatus currentStatus, EnumSheetStatus newStatus)
        {
            return System.Math.Max(GetReviewerLevel(currentStatus), GetReviewerLevel(newStatus));
        }

        private static int GetReviewerLevel(EnumSheetStatus status)
        {
            switch (status)
            {
                case EnumSheetStatus.rework_required:
                case EnumSheetStatus.level1_review:
                    return 1;
                case EnumSheetStatus.level2_review:
                    return 2;
                case EnumSheetStatus.complete:
                    return 3;
                default:
                    return 0;
            }
        }
    }
}
