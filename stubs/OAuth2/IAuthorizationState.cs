// Stands in for DotNetOpenAuth's OAuth 2 client state (DotNetOpenAuth.OAuth2.IAuthorizationState).
using System;
using System.Collections.Generic;

namespace DotNetOpenAuth.OAuth2
{
    public interface IAuthorizationState
    {
        Uri Callback { get; set; }
        string AccessToken { get; set; }
        string RefreshToken { get; set; }
        DateTime? AccessTokenExpirationUtc { get; set; }
        DateTime? AccessTokenIssueDateUtc { get; set; }
        HashSet<string> Scope { get; }
    }
}
