// B1Code: one B1 row's GL code and tab name, as ImportSettings carries them between workbooks.
namespace LorraRex
{
    public class B1Code
    {
        public string code { get; set; }
        public string tabname { get; set; }
    }
}
