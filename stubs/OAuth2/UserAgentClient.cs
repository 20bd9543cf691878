// Stands in for DotNetOpenAuth's UserAgentClient (DotNetOpenAuth.OAuth2): OAuth 2 authorization-code sign-in for an installed application, token refresh, and bearer authorization of requests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using Newtonsoft.Json.Linq;

namespace DotNetOpenAuth.OAuth2
{
    public class UserAgentClient
    {
        public UserAgentClient(AuthorizationServerDescription authorizationServer, string clientIdentifier = null, string clientSecret = null)
        {
            AuthorizationServer = authorizationServer;
            this.clientIdentifier = clientIdentifier;
            this.clientSecret = clientSecret;
        }

        private readonly string clientIdentifier;
        private readonly string clientSecret;

        public AuthorizationServerDescription AuthorizationServer { get; private set; }

        /// <summary>The address of the authorization endpoint that asks the user to approve an authorization code for this client.</summary>
        public Uri RequestUserAuthorization(IAuthorizationState authorization)
        {
            var query = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("response_type", "code"),
                new KeyValuePair<string, string>("client_id", clientIdentifier)
            };
            if (authorization.Callback != null)
                query.Add(new KeyValuePair<string, string>("redirect_uri", authorization.Callback.AbsoluteUri));
            if (authorization.Scope.Count > 0)
                query.Add(new KeyValuePair<string, string>("scope", string.Join(" ", authorization.Scope)));

            UriBuilder builder = new UriBuilder(AuthorizationServer.AuthorizationEndpoint);
            string existing = builder.Query.TrimStart('?');
            string added = FormEncode(query);
            builder.Query = existing.Length > 0 ? existing + "&" + added : added;
            return builder.Uri;
        }

        /// <summary>
        /// Reads the authorization server's answer from the address the browser was sent to. Returns
        /// null when the address carries no answer (not the callback, or no code); an error answer
        /// is left for the caller to read. A code is exchanged for tokens at the token endpoint.
        /// </summary>
        public IAuthorizationState ProcessUserAuthorization(Uri actualRedirectUrl, IAuthorizationState authorizationState = null)
        {
            if (authorizationState == null)
                authorizationState = new AuthorizationState();
            if (authorizationState.Callback != null
                && !actualRedirectUrl.GetLeftPart(UriPartial.Path).Equals(authorizationState.Callback.GetLeftPart(UriPartial.Path), StringComparison.OrdinalIgnoreCase))
                return null;

            string code = HttpUtility.ParseQueryString(actualRedirectUrl.Query)["code"];
            if (string.IsNullOrEmpty(code))
                return null;

            var form = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("grant_type", "authorization_code"),
                new KeyValuePair<string, string>("code", code)
            };
            if (authorizationState.Callback != null)
                form.Add(new KeyValuePair<string, string>("redirect_uri", authorizationState.Callback.AbsoluteUri));
            RequestToken(form, authorizationState);
            return authorizationState;
        }

        /// <summary>Adds the bearer access token to the request, refreshing it first when it has expired.</summary>
        public void AuthorizeRequest(HttpWebRequest request, IAuthorizationState authorization)
        {
            if (string.IsNullOrEmpty(authorization.AccessToken))
                throw new ArgumentException("The authorization holds no access token.", "authorization");
            if (authorization.AccessTokenExpirationUtc.HasValue && authorization.AccessTokenExpirationUtc.Value < DateTime.UtcNow)
                RefreshAuthorization(authorization);
            request.Headers[HttpRequestHeader.Authorization] = "Bearer " + authorization.AccessToken;
        }

        /// <summary>Gets a new access token with the refresh token.</summary>
        private void RefreshAuthorization(IAuthorizationState authorization)
        {
            if (string.IsNullOrEmpty(authorization.RefreshToken))
                throw new InvalidOperationException("The access token has expired and there is no refresh token.");
            var form = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("grant_type", "refresh_token"),
                new KeyValuePair<string, string>("refresh_token", authorization.RefreshToken)
            };
            RequestToken(form, authorization);
        }

        /// <summary>
        /// POSTs the form to the token endpoint (client credentials by HTTP Basic when there is a
        /// secret, else the client id in the form) and stores the tokens of the JSON answer.
        /// </summary>
        private void RequestToken(List<KeyValuePair<string, string>> form, IAuthorizationState authorization)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(AuthorizationServer.TokenEndpoint);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            request.Accept = "application/json";
            if (clientSecret != null)
            {
                string credentials = Uri.EscapeDataString(clientIdentifier ?? "") + ":" + Uri.EscapeDataString(clientSecret);
                request.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials));
            }
            else if (clientIdentifier != null)
            {
                form.Add(new KeyValuePair<string, string>("client_id", clientIdentifier));
            }

            byte[] body = Encoding.UTF8.GetBytes(FormEncode(form));
            request.ContentLength = body.Length;
            using (Stream stream = request.GetRequestStream())
                stream.Write(body, 0, body.Length);

            string json;
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                json = reader.ReadToEnd();

            JObject answer = JObject.Parse(json);
            string accessToken = (string)answer["access_token"];
            if (string.IsNullOrEmpty(accessToken) || string.IsNullOrEmpty((string)answer["token_type"]))
                throw new WebException("The token endpoint's answer has no access_token or token_type.");

            DateTime now = DateTime.UtcNow;
            authorization.AccessToken = accessToken;
            authorization.AccessTokenIssueDateUtc = now;
            JToken expiresIn = answer["expires_in"];
            authorization.AccessTokenExpirationUtc = expiresIn != null && expiresIn.Type != JTokenType.Null
                ? now.AddSeconds((double)expiresIn)
                : (DateTime?)null;
            string refreshToken = (string)answer["refresh_token"];
            if (!string.IsNullOrEmpty(refreshToken))
                authorization.RefreshToken = refreshToken;
        }

        private static string FormEncode(IEnumerable<KeyValuePair<string, string>> pairs)
        {
            return string.Join("&", pairs.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? "")));
        }
    }
}
