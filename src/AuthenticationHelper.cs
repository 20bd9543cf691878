/*
 * Builds a Microsoft Graph client that signs the user in through an interactive browser prompt,
 * using the static client and tenant IDs and the scopes chosen by the constructor.
 */
using Azure.Core;
using Azure.Identity;
using Microsoft.Graph;

namespace LorraRex
{
    public class AuthenticationHelper
    {
        public static string clientId = "YOUR_CLIENT_ID";
        public static string tenantId = "common";
        public string[] Scopes;

        private GraphServiceClient graphClient;

        /// <summary>
        /// Passing true requests only file read/write access; the default also adds read access to
        /// sites.
        /// </summary>
        public AuthenticationHelper(bool haveSiteId = false)
        {
            if (haveSiteId)
            {
                Scopes = new string[] { "files.readwrite.all" };
            }
            else
            {
                Scopes = new string[] { "files.readwrite.all", "sites.read.all" };
            }
        }

        /// <summary>
        /// Each call creates a new credential and client, stores the client in graphClient and
        /// returns it; the scopes are the ones fixed at construction.
        /// </summary>
        public GraphServiceClient GetAuthenticatedClient()
        {
            var options = new InteractiveBrowserCredentialOptions
            {
                TenantId = tenantId,
                ClientId = clientId,
                AuthorityHost = AzureAuthorityHosts.AzurePublicCloud,
            };

            // Using Azure.Identity
            var interactiveCredential = new InteractiveBrowserCredential(options);

            graphClient = new GraphServiceClient(interactiveCredential, Scopes);
            return graphClient;
        }
    }
}
