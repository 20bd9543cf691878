// An FYI cabinet record, as the FYI browser lists it (JSON field names).
namespace LorraRex
{
    public class FYI_Cabinet
    {
        public int id { get; set; }
        public string name { get; set; }
    }
}
