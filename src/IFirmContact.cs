/*
 * Holds a contact's numeric id and its name.
 */
namespace LorraRex
{
    public class IFirmContact
    {
        public int id { get; set; }
        public string name { get; set; }
    }
}
