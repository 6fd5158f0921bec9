using System;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Logging;

namespace IXRIRIX.Common.Contacts
{
    /// <summary>
    /// Base type for every contact. Create decides the concrete kind from the phone number and the
    /// extra internal or external info.
    /// </summary>
    public abstract class Contact
    {
        public const string SipPrefix = "sip:";

        public string LastName { get; }

        public string FirstName { get; }

        public virtual string DisplayName { get; }

        public string Tel { get; }

        public abstract string DialString { get; }

        public abstract string DisplayTel { get; }

        public string ForeignId { get; }

        /// <summary>
        /// The info is cloned so the caller's object is not changed. Tel is never null after this,
        /// and an empty display name, or one equal to Tel, becomes null so subclasses can supply
        /// their own.
        /// </summary>
        public static Contact Create(ContactInfo info, bool forceExternal = false)
        {
            var newInfo = (ContactInfo) info.Clone();
            if (newInfo.Tel == null)
            {
                newInfo.Tel = String.Empty;
            }

            if (String.IsNullOrEmpty(newInfo.DisplayName))
            {
                newInfo.DisplayName = null;
            }

            if (newInfo.DisplayName == newInfo.Tel)
            {
                newInfo.DisplayName = null;
            }

            // ForceExternal is read from the original info, or forced by the forceExternal parameter.
            if (info.ForceExternal || forceExternal)
            {
                return new ExternalContact(newInfo);
            } else if (newInfo.Tel.StartsWith(SipPrefix))
            {
                newInfo.Tel = newInfo.Tel.StripPrefix(SipPrefix, StringComparison.OrdinalIgnoreCase);
                return new UriContact(newInfo);
            } else if (newInfo.InternalInfo == null && info.ExternalInfo != null && !newInfo.Tel.StartsWith("*") && !newInfo.Tel.StartsWith("#"))
            {
                // internet phone receives calls from numbers not present in branding set, they are always outside, not inside
                if (newInfo.Tel.StartsWith("+") || newInfo.Tel.Length > 6)
                {
                    // While most external numbers would fit the requirement of starting with +, we do need to
                    // capture a special case where this plus got cut-off by transport, for whatever reason. Due
                    // to this, we want to create external contacts even if there's no plus from length of 6 and up.
                    // There are no 'special' service numbers that have to be dialled from external handsets.
                    return new ExternalContact(newInfo);
                }
            }

            // Any number left over, or any internal info, makes an internal contact. An empty
            // number with no internal info makes an unknown contact.
            if (newInfo.Tel.Length > 0 || newInfo.InternalInfo != null)
            {
                newInfo.Tel = newInfo.Tel.StripPrefix(SipPrefix, StringComparison.OrdinalIgnoreCase);
                return new InternalContact(newInfo);
            } else
            {
                newInfo.Tel = newInfo.Tel.StripPrefix(SipPrefix, StringComparison.OrdinalIgnoreCase);
                return new UnknownContact(newInfo);
            }
        }

        protected Contact(ContactInfo info)
        {
            Tel = info.Tel;
            ForeignId = info.ForeignId;
            // we don't automatically set the display name to include the tel, as this responsibility falls at the users
            // of this class. However, for both invalid and missing names we try to automatically set it in the instance.
            DisplayName = info.DisplayName;
            FirstName = info.FirstName;
            LastName = info.LastName;
        }

        [VerboseDescription]
        public override string ToString()
        {
            return $"{(DisplayName.IsNullOrEmpty() ? FirstName + " " + LastName : DisplayName) }, tel: {Tel}";
        }
    }
}
