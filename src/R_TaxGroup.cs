// The Reckon One tax group (id and name) read by R_Jnl_Upload.GetTaxGroups.
namespace LorraRex
{
    public class R_TaxGroup
    {
        public string Id { get; set; }
        public string Name { get; set; }

        public R_TaxGroup(string id, string name)
        {
            Id = id;
            Name = name;
        }
    }
}
