// The Reckon One token request (TokenManager.GetTokenRequest): authorisation-code sign-in with a client secret, or a refresh.
using System;

namespace LorraRex
{
    public class R_TokenRequest : TokenRequest
    {
        /// <summary>
        /// offline_access is the standard OAuth scope that asks the server to also return a refresh
        /// token.
        /// </summary>
        private const string scope = "read write offline_access";
        private string clientSecret;
        public string state { get; set; }

        /// <summary>
        /// The whole exchange runs in the constructor. An empty rToken starts an interactive
        /// sign-in for an authorisation code, and any other value is used as a refresh token. Both
        /// paths end in GetTokens, so the object holds tokens once it is built.
        /// </summary>
        public R_TokenRequest(string rToken = "")
        {
            authorizationEndpoint = Properties.Settings.Default.ReckonIdentityURL + "connect/authorize";
            tokenEndpoint = Properties.Settings.Default.ReckonIdentityURL + "connect/token";
            clientID = "YOUR_RECKON_CLIENT_ID";
            clientSecret = "YOUR_RECKON_CLIENT_SECRET";

            string response, output;
            if (rToken == "")
            {
                response = GetAuthorisationCode();
                // The code and the redirect address are escaped because they are sent as a
                // form-urlencoded body.
                output = string.Format("grant_type=authorization_code&code={0}&redirect_uri={1}", Uri.EscapeDataString(response), Uri.EscapeDataString(redirectURI));
                GetTokens(output);
            }
            else
            {
                output = string.Format("grant_type=refresh_token&refresh_token={0}", Uri.EscapeDataString(rToken));
                GetTokens(output);
            }
        }
        #region Overides
        /// <summary>
        /// Each failure throws an exception. An error parameter from the server, a missing code, or
        /// a state that differs from the one sent all stop the sign-in.
        /// </summary>
        public override void CheckContextForErrors(System.Net.HttpListenerContext context)
        {
            if (context.Request.QueryString.Get("error") != null)
                throw new Exception(string.Format("OAuth authorisation error: {0}.", context.Request.QueryString.Get("error")));
            if (context.Request.QueryString.Get("code") == null)
                throw new Exception("Malformed authorization response. " + context.Request.QueryString);

            var incoming_state = context.Request.QueryString.Get("state");
            if (incoming_state != state)
                throw new Exception(string.Format("Received request with invalid state ({0})", incoming_state));
        }

        /// <summary>
        /// A fresh random state is made on each call and kept in the state property. The URL must
        /// therefore be built before the redirect is checked, or the comparison fails.
        /// </summary>
        public override string GetAuthorisationURL()
        {
            state = TokenRequest.randomDataBase64url(32);
            return string.Format("{0}?response_type=code&client_id={1}&redirect_uri={2}&scope={3}&state={4}", authorizationEndpoint, clientID, Uri.EscapeDataString(redirectURI), Uri.EscapeDataString(scope), state);
        }

        public override System.Net.HttpWebRequest BuildWebRequest()
        {
            System.Net.HttpWebRequest tokenRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(tokenEndpoint);
            tokenRequest.Method = "POST";
            tokenRequest.ContentType = "application/x-www-form-urlencoded";
            // The client credentials go in an HTTP Basic header, which is the base64 of
            // "id:secret", not in the body.
            tokenRequest.Headers["Authorization"] = "Basic " + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(clientID + ":" + clientSecret));
            return tokenRequest;
        }

        public override void DeserialiseToken(string responseText)
        {
            dynamic responseData = Newtonsoft.Json.JsonConvert.DeserializeObject(responseText);
            // The expiry is set five seconds early, so a token is renewed before the server
            // rejects it. With expires_in 3600, Expiry is now plus 3595 seconds.
            _AccessToken = new AccessToken
            {
                Token = (string)responseData["access_token"],
                Expiry = DateTime.Now.AddSeconds((double)responseData["expires_in"] - 5)
            };
            // The stored refresh token is replaced by the one in each response.
            RefreshToken = (string)responseData["refresh_token"];
        }
        #endregion
    }
}
