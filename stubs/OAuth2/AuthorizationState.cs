// Stands in for DotNetOpenAuth's OAuth 2 client state (DotNetOpenAuth.OAuth2.AuthorizationState): the tokens of one authorization.
using System;
using System.Collections.Generic;

namespace DotNetOpenAuth.OAuth2
{
    public class AuthorizationState : IAuthorizationState
    {
        public AuthorizationState(IEnumerable<string> scopes = null)
        {
            Scope = new HashSet<string>();
            if (scopes != null)
                Scope.UnionWith(scopes);
        }

        public Uri Callback { get; set; }
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public DateTime? AccessTokenExpirationUtc { get; set; }
        public DateTime? AccessTokenIssueDateUtc { get; set; }
        public HashSet<string> Scope { get; private set; }
    }
}
