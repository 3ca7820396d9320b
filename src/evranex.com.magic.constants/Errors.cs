/*
 * Turns numeric back-end error codes into messages for the user. A fixed dictionary holds ten
 * codes. GetMessage looks a code up, uses a generic text when the code is absent, and puts the
 * caller's prefix in front.
 */
using System.Collections.Generic;
using evranex.com.magic.enums;

namespace evranex.com.magic.constants
{
    /// <summary>
    /// Messages shown to the user for the service errors the back end reports.
    /// </summary>
    public static class Errors
    {
        /// <summary>
        /// Built once, when the type is first used, and only read after that.
        /// </summary>
        private static readonly Dictionary<int, string> _objMessages = new Dictionary<int, string>
        {
            { 3, "No internet connection. Please check your network and try again." },
            { 4, "Your session has expired. Please sign in again." },
            { 7, "The request could not be sent. Please try again." },
            { 12, "The server could not be reached. Please try again later." },
            { 23, "This device is not registered for your account." },
            { 24, "Your account has been deactivated." },
            { 25, "Your subscription has expired." },
            { 26, "Your account is signed in on too many devices." },
            { 27, "No licence is available for this device." },
            { 28, "Your school's subscription has expired." }
        };

        public static string GetMessage(int iCode, string strErrorCodePrefix, UserType objUserType)
        {
            string strMessage;
            // Any code not in the table, such as 99, gets the generic message instead of failing.
            if (!_objMessages.TryGetValue(iCode, out strMessage))
            {
                strMessage = "An unexpected error occurred.";
            }
            // Code 4 with prefix "E4: " gives "E4: Your session has expired. Please sign in
            // again."; a null prefix leaves just the message.
            return strErrorCodePrefix + strMessage;
        }
    }
}
