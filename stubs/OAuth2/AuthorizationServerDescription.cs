// Stands in for DotNetOpenAuth's AuthorizationServerDescription (DotNetOpenAuth.OAuth2): the two endpoints of an OAuth 2 server.
using System;

namespace DotNetOpenAuth.OAuth2
{
    public class AuthorizationServerDescription
    {
        public Uri AuthorizationEndpoint { get; set; }
        public Uri TokenEndpoint { get; set; }
    }
}
