// Stands in for the FYI cabinet record the missing FYI browser lists (JSON field names).
namespace LorraRex
{
    public class FYI_Cabinet
    {
        public int id { get; set; }
        public string name { get; set; }
    }
}
