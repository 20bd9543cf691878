// EnumCustomSectionHeaders: the Workbench sections that take custom workpapers.
using System.ComponentModel;

namespace LorraRex
{
    /// <summary>
    /// Members take the implicit values 0 to 5 in declared order; each Description holds the
    /// heading text, e.g. NonCurrentAssets carries "Non-Current Assets".
    /// </summary>
    public enum EnumCustomSectionHeaders
    {
        [Description("Compilation and Review")]
        CompilationAndReview,
        [Description("Current Assets")]
        CurrentAssets,
        [Description("Non-Current Assets")]
        NonCurrentAssets,
        [Description("Current Liabilities")]
        CurrentLiabilities,
        [Description("Non-Current Liabilities")]
        NonCurrentLiabilities,
        [Description("Profit and Loss")]
        ProfitAndLoss
    }
}
