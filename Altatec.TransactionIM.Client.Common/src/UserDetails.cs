/*
 * Display name plus log-on details; a user is identified by a smartcard token, a log-on name, or
 * both.
 */
using System;

namespace Altatec.TransactionIM.Client.Common
{

    [Serializable]
    public class UserDetails
    {
        public string DisplayName;
        public UserLogOnDetails UserLogOnDetails;
    }


    [Serializable]
    public class UserLogOnDetails
    {
        public string SmartcardToken { get; set; }

        public string UserLogOnName { get; set; }

        /// <summary>
        /// True only for non-blank text, so "  " counts as absent. Because both flags are get-only,
        /// XmlSerializer skips them.
        /// </summary>
        public bool HasUserLogOnName { get { return !String.IsNullOrWhiteSpace(UserLogOnName); } }
        public bool HasSmartcardToken { get { return !String.IsNullOrWhiteSpace(SmartcardToken); } }
    }
    
}
