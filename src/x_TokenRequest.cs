/*
 * Obtains tokens through the OAuth 2.0 authorisation-code flow with PKCE, or renews them with a
 * refresh token. The constructor sets the endpoints and client id. It then either gets an
 * authorisation code and exchanges it together with code_verifier, or sends a refresh_token grant;
 * both paths go through GetTokens. The overrides build the sign-in URL with fresh state and PKCE
 * values, validate the redirect, create the token POST and parse the JSON reply into _AccessToken
 * and RefreshToken.
 */
using System;

namespace LorraRex
{
    public class X_TokenRequest : TokenRequest
    {
        /// <summary>
        /// The offline_access scope is what asks the server to issue a refresh token.
        /// </summary>
        private const string scope = "openid offline_access accounting.transactions accounting.reports.read accounting.settings";
        /// <summary>
        /// The state value is generated fresh in GetAuthorisationURL and is checked against the
        /// redirect in CheckContextForErrors.
        /// </summary>
        public string state { get; set; }                                           // Random string used to protect against cross-site request forgery attacks. Must be URL safe
        public string code_verifier { get; set; }
        public string code_challenge { get; set; }

        public X_TokenRequest(string rToken = "")
        {
            authorizationEndpoint = Properties.Settings.Default.XeroLoginURL + "identity/connect/authorize";
            tokenEndpoint = Properties.Settings.Default.XeroIdentityURL + "connect/token";
            clientID = "YOUR_XERO_CLIENT_ID";

            string response, output;
            // An empty rToken means no refresh token is available, so the interactive flow runs.
            // The code_verifier sent must be the one whose hash went out as code_challenge from
            // GetAuthorisationURL.
            if (rToken == "")
            {
                response = GetAuthorisationCode();
                output = string.Format("grant_type=authorization_code&client_id={0}&code={1}&redirect_uri={2}&code_verifier={3}", clientID, response, redirectURI, code_verifier);
                GetTokens(output);
            }
            else
            {
                // The refresh grant needs neither the redirect URI nor the verifier.
                output = string.Format("grant_type=refresh_token&client_id={0}&refresh_token={1}", clientID, rToken);
                GetTokens(output);
            }
        }
        #region Overides
        public override void CheckContextForErrors(System.Net.HttpListenerContext context)
        {
            // The checks run in order: an error parameter from the server, then a missing code,
            // then a state mismatch. Each one throws, so no code is exchanged.
            if (context.Request.QueryString.Get("error") != null)
                throw new Exception(string.Format("OAuth authorisation error: {0}.", context.Request.QueryString.Get("error")));
            if (context.Request.QueryString.Get("code") == null)
                throw new Exception("Malformed authorization response. " + context.Request.QueryString);

            // check received state
            var incoming_state = context.Request.QueryString.Get("state");
            // A state that differs from the one generated in GetAuthorisationURL means the
            // redirect does not belong to this request.
            if (incoming_state != state)
                throw new Exception(string.Format("Received request with invalid state ({0})", incoming_state));
        }

        public override string GetAuthorisationURL()
        {
            // Creates URI for requesting the Authorisation Code
            state = TokenRequest.randomDataBase64url(32);
            code_verifier = TokenRequest.randomDataBase64url(32);
            // Under the S256 method, the challenge is the SHA-256 of the verifier,
            // base64url-encoded without padding.
            code_challenge = TokenRequest.base64urlencodeNoPadding(TokenRequest.sha256(code_verifier));

            return string.Format("{0}?response_type=code&client_id={1}&redirect_uri={2}&scope={3}&state={4}&code_challenge={5}&code_challenge_method=S256", authorizationEndpoint, clientID, redirectURI, scope, state, code_challenge);
        }

        public override System.Net.HttpWebRequest BuildWebRequest()
        {
            // Creates URI for requesting Access Token
            System.Net.HttpWebRequest tokenRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(tokenEndpoint);
            tokenRequest.Method = "POST";
            tokenRequest.ContentType = "application/x-www-form-urlencoded";
            return tokenRequest;
        }

        public override void DeserialiseToken(string responseText)
        {
            dynamic responseData = Newtonsoft.Json.JsonConvert.DeserializeObject(responseText);
            // Expiry is set 5 seconds short of the reported lifetime, so expires_in 1800 gives now
            // plus 1795 seconds and MaintainToken renews slightly early. IsFirstGetConnections
            // true makes the next organisation listing filter by this token's event id.
            _AccessToken = new AccessToken
            {
                Token = (string)responseData["access_token"],
                Expiry = DateTime.Now.AddSeconds((double)responseData["expires_in"] - 5),
                Event_ID = X_JWTDecoder.EventIDFromToken((string)responseData["access_token"]),
                IsFirstGetConnections = true
            };
            // TokenManager copies this value into its _RefreshToken after the request completes.
            RefreshToken = (string)responseData["refresh_token"];
        }
        #endregion
    }
}
