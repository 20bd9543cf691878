// SDSection: one Supporting Docs row (section) and its documents.
using System.Collections.Generic;

namespace LorraRex
{
    public class SDSection
    {
        public string Name { get; set; }
        public List<SupportingDoc> Documents { get; set; }
        public SupportingDocsVM SDModel { get; set; }
    }
}
