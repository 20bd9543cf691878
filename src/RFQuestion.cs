/*
 * Describes one yes/no question with the messages and link shown for each answer. The two answer
 * flags start false and are stored independently, so both, either or neither can be true at once.
 */
namespace LorraRex
{
    public class RFQuestion
    {
        private bool yesResponse = false;
        private bool noResponse = false;
        private string url;
        public int ID { get; set; }
        public string SheetType { get; set; }
        public string TabName { get; set; }
        public int SectionID { get; set; }
        public string Question { get; set; }
        public string YesMessage { get; set; }
        public string NoMessage { get; set; }
        public string URL
        {
            get { return url; }
            set { url = value; }
        }
        public bool YesResponse
        {
            get { return yesResponse; }
            set
            {
                // A write that changes nothing is skipped, and no other action follows a change.
                if (value != this.YesResponse)
                {
                    this.yesResponse = value;
                }
            }
        }
        public bool NoResponse
        {
            get { return noResponse; }
            set
            {
                // Setting this flag leaves YesResponse untouched.
                if (value != this.NoResponse)
                {
                    this.noResponse = value;
                }
            }
        }
    }
}
