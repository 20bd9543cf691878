using System;
using System.Linq;

namespace LorraRex
{
    /// <summary>
    /// A container class which holds the access token data returned from an api
    /// </summary>
    public class AccessToken
    {
        /// <summary>
        /// The token which my be used to make api requests
        /// </summary>
        public String Token
        {
            get;
            set;
        }

        /// <summary>
        /// The event id in the token
        /// </summary>
        public String Event_ID
        {
            get;
            set;
        }

        public DateTime Expiry
        {
            get;
            set;
        }

        public bool IsFirstGetConnections
        {
            get;
            set;
        }        
    }
}
