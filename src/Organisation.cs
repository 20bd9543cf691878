/*
 * Holds an organisation's id, display name and connection id; the connection id defaults to empty.
 */
namespace LorraRex
{
    public class Organisation
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string ConnectionID { get; set; }

        public Organisation(string id, string name, string connectionID = "")
        {
            Name = name;
            Id = id;
            ConnectionID = connectionID;
        }
    }
}
