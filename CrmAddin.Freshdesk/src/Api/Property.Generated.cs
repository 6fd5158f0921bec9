/*
 * Holds the contact-state strings used to filter Freshdesk contacts, with FromInt mapping 1 and 2
 * to verified and unverified and any other number to an empty string.
 */
namespace CrmAddin.Freshdesk.Api
{
    internal static class ContactState
    {
        internal const string Blocked = "blocked";
        internal const string Verified = "verified";
        internal const string Unverified = "unverified";
        internal const string Deleted = "deleted";

        internal static string FromInt(int value)
        {
            switch (value)
            {
                case 1:
                    return Verified;

                case 2:
                    return Unverified;

                default: return "";
            }
        }
    }
}
