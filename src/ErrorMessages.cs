// The shared error texts and the web-error reporting of the Xero and Reckon One calls.
using System;
using System.Net;

namespace LorraRex
{
    public static class ErrorMessages
    {
        /// <summary>
        /// Appended after each composed message, and those messages end in a space so the two read
        /// as separate sentences.
        /// </summary>
        public const string ContactSupport = "If the problem persists, please contact MELRILIX Workpapers support.";

        public const string MacrosDisabled = "Macros or events appear to be disabled in this workbook. Close and reopen the workbook with macros enabled. ";

        public const string ValidJournalRequirements_Reckon = "Check that the journal has a date, a reference, valid account codes and tax codes, and that its debits equal its credits.";

        public static void HandleWebException_Xero(Exception ex)
        {
            HandleWebException(ex, "Xero");
        }

        public static void HandleWebException_Reckon(Exception ex)
        {
            HandleWebException(ex, "Reckon One");
        }

        /// <summary>
        /// Three outcomes: 401 or 403 gives the sign-in message; any other HTTP response, e.g. 500
        /// with description "Internal Server Error", gives "Xero returned an error (500 Internal
        /// Server Error). "; no HTTP response at all, including an exception that is not a
        /// WebException, gives the connection message.
        /// </summary>
        private static void HandleWebException(Exception ex, string system)
        {
            string message;
            HttpWebResponse response = (ex as WebException)?.Response as HttpWebResponse;
            if (response != null && (response.StatusCode == HttpStatusCode.Unauthorized || response.StatusCode == HttpStatusCode.Forbidden))
                message = string.Format("{0} refused access. Sign in to {0} again and check that this organisation is connected. ", system);
            else if (response != null)
                message = string.Format("{0} returned an error ({1} {2}). ", system, (int)response.StatusCode, response.StatusDescription);
            else
                message = string.Format("Could not connect to {0}. Check your internet connection. ", system);

            ErrorMessage errorMessage = new ErrorMessage(message + ContactSupport, ex.ToString());
            // ShowDialog blocks until the user closes the dialog, so the log entry is written only
            // afterwards.
            errorMessage.ShowDialog();
            new ErrorLog(ex, false);
        }
    }
}
