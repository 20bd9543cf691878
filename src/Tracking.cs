// The tracking category/option pair of a journal line.
namespace LorraRex
{
    public class Tracking
    {
        public string Name { get; set; }
        public string Option { get; set; }

        public Tracking()
        {
        }
    }
}
