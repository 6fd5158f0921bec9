/*
 * Reads a contact's display name from its contact information and returns it as a string.
 */
using Microsoft.Lync.Model;

namespace Device.Lync.Extensions
{
    public static class ContactExtensions
    {
        public static string DisplayName(this Contact c)
        {
            return c.GetContactInformation(ContactInformationType.DisplayName).ToString();
        }
    }
}
