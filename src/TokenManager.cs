/*
 * Keeps one process-wide access token and refresh token for the accounting system named on the
 * Setup sheet. Every read of _AccessToken first calls MaintainToken. When there is no token or it
 * has expired, MaintainToken tries a refresh with the stored refresh token and otherwise runs a
 * full new token request. GetTokenRequest picks the TokenRequest subclass from the sheet's qSystem
 * value, and the X_TokenRequest constructor itself performs the request.
 */
using System;

namespace LorraRex
{
    public static class TokenManager
    {
        public static string _RefreshToken { get; set; }

        static AccessToken accessToken;
        public static AccessToken _AccessToken
        {
            get
            {
                MaintainToken();
                return accessToken;
            }
            private set { accessToken = value; }
        }

        public static void MaintainToken()
        {
            // Expiry is compared with local time, the same clock DeserialiseToken uses to set it.
            if (accessToken == null || DateTime.Now >= accessToken.Expiry)
                if (!RefreshAccessToken())
                {
                    // This is reached when there is no refresh token or the server answered the
                    // refresh with 404; calling GetTokenRequest with no argument starts a fresh
                    // authorisation.
                    TokenRequest request = GetTokenRequest();
                    accessToken = request._AccessToken;
                    _RefreshToken = request.RefreshToken;
                }
        }

        private static bool RefreshAccessToken()
        {
            try
            {
                // A null or empty refresh token means there is nothing to refresh, so the caller
                // falls back to full authorisation.
                if (_RefreshToken == string.Empty || _RefreshToken == null)
                    return false;

                TokenRequest request = GetTokenRequest(_RefreshToken);
                accessToken = request._AccessToken;
                _RefreshToken = request.RefreshToken;
                return true;
            }
            catch (System.Net.WebException ex)
            {
                // Only an HTTP 404 is treated as an expired refresh token and turned into false;
                // every other web error is rethrown to whoever read _AccessToken.
                if (ex.Status == System.Net.WebExceptionStatus.ProtocolError)
                {
                    var response = ex.Response as System.Net.HttpWebResponse;
                    if (response != null && response.StatusCode == System.Net.HttpStatusCode.NotFound) // if Token has expired
                        return false;
                }
                throw;
            }
        }

        private static string GetRefreshToken()
        {
            if (_RefreshToken != null)
                return _RefreshToken;
            else
                return string.Empty;
        }

        private static void SetRefreshToken(string refreshToken)
        {
            _RefreshToken = refreshToken;
        }

        public static void DeleteTokens()
        {
            // This goes through the private setter, so no refresh is triggered; the next read
            // finds null with an empty refresh token and therefore requests new tokens.
            _AccessToken = null;
            _RefreshToken = string.Empty;
        }

        public static TokenRequest GetTokenRequest(string refreshToken = "")
        {
            EWSBaseSheet ws = new EWSBaseSheet("Setup");
            string system = ws.GetRangeValue("qSystem");

            // The first two labels share one case, and any unlisted value yields null.
            switch (system)
            {
                case ("Xero - API"):
                case ("Xero"):
                    return new X_TokenRequest(refreshToken);

                case ("Reckon One"):
                    return new R_TokenRequest(refreshToken);

                default:
                    return null;
            }
        }
    }
}
