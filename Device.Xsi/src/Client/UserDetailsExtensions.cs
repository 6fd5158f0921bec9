/*
 * Converts XSI user details into the common contact and peer models. ExtractDisplayName
 * HTML-decodes and repairs the first and last names. CreateContact builds a Contact from those
 * names plus the extension, number and additional details. ToPeer wraps that contact in a Peer
 * whose IM address field the caller picks.
 */
using Device.Xsi.Client;
using System;
using System.Collections.Generic;
using System.Web;
using IXRIRIX.Common;
using IXRIRIX.Common.Contacts;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Extensions;

namespace Device.Xsi.Client
{
    public static class UserDetailsExtensions
    {
        /// <summary>
        /// First names that mark a service entry rather than a person, compared ignoring case.
        /// </summary>
        private static readonly HashSet<string> SpecialNames = new HashSet<string>(new[] { "Auto Attendant", "Hunt Group", "Call Center" }, StringComparer.OrdinalIgnoreCase);

        public static string ExtractDisplayName(this IXsiUserDetails s, out string firstName, out string lastName)
        {
            firstName = HttpUtility.HtmlDecode(s.firstName).FixBrokenChars();
            lastName = HttpUtility.HtmlDecode(s.lastName).FixBrokenChars();

            string displayName;

            // For example, first name "hunt group" with last name "Sales" gives the display name
            // "Sales" and empty first and last names.
            if (SpecialNames.Contains(firstName))
            {
                // LastName contains Auto Attendant Name
                displayName = lastName;
                firstName = lastName = string.Empty;
            }
            else
            {
                // For example, "Ann" and "Lee" give "Ann Lee"; an empty part leaves a leading or
                // trailing space.
                displayName = string.Join(" ", firstName, lastName);
            }

            return displayName;
        }

        public static Peer ToPeer(this IXsiUserDetails s, IDevice device, bool isStatic, XsiImAddressField imAddress = XsiImAddressField.EmailAddress)
        {
            // Email is the default and stays the IM address for EmailAddress and for any other
            // enum value the switch does not handle.
            var impAddress = s.additionalDetails?.emailAddress;

            switch (imAddress)
            {
                case XsiImAddressField.ImpId:
                    impAddress = s.additionalDetails?.impId;
                    break;
                case XsiImAddressField.YahooId:
                    impAddress = s.additionalDetails?.yahooId;
                    break;
                case XsiImAddressField.UserId:
                    impAddress = s.userId;
                    break;
            }

            // The email address is passed on its own as well as the chosen IM address, so the Peer
            // gets both even when they differ.
            return new Peer(device.PeerFeature(), s.userId, s.CreateContact(device), impAddress, s.additionalDetails?.emailAddress, isStatic, null);
        }

        public static Contact CreateContact(this IXsiUserDetails s, IDevice device)
        {
            // When additional details are missing, the IM address, email and the other optional
            // fields all stay null.
            var impId = s.additionalDetails?.impId;
            var email = s.additionalDetails?.emailAddress;

            var displayName = ExtractDisplayName(s, out string firstName, out string lastName);

            // GroupId has underscores turned into spaces, and the number has its dashes stripped,
            // so "555-0100" becomes "5550100".
            return Contact.Create(new ContactInfo
            {
                Tel = s.extension,
                DisplayName = displayName,
                FirstName = firstName,
                LastName = lastName,
                ExternalInfo = new ContactInfo.ExternalContactInfo { FormattingArea = device.Area },
                InternalInfo = new ContactInfo.InternalContactInfo()
                {
                    ImAddress = impId,
                    Email = email,
                    Department = s.additionalDetails?.department,
                    GroupId = s.groupId?.Replace("_", " "),
                    Location = s.additionalDetails?.location,
                    JobTitle = s.additionalDetails?.title,
                    Ddi = s.number?.Replace("-", string.Empty),
                    Mobile = s.additionalDetails?.mobile
                }
            }, false);
        }
    }
}
