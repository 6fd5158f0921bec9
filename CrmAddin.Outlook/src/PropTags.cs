/*
 * Holds MAPI property tags, each written as a schema URI string; MapiTableRecordSet's indexer and
 * ReadBool take such a string as proptag and look it up in the recordset's Fields. The last four
 * hex digits of each tag are its MAPI property type code, so the same property under another type
 * is a different string. All members are const, so their values are fixed at compile time.
 * TelephonePropTags gathers the phone tags into one array.
 */
using System;

namespace CrmAddin.Outlook
{
    /// <summary>
    /// Property Tags that can be exported duriung GAL synchronization.
    /// </summary>
    static class PropTags
    {
        /// <summary>
        /// Declared apart from the sections below; its type digits are neither the 001F nor the
        /// 000B used there.
        /// </summary>
        internal const String PR_LONGTERM_ENTRYID_FROM_TABLE = "http://schemas.microsoft.com/mapi/proptag/0x66700102";

        //
        // String(PT_UNICODE)
        //
        internal const String PR_SMTP_ADDRESS = "http://schemas.microsoft.com/mapi/proptag/0x39FE001F";
        /// <summary>
        /// Address parts: country, locality, state or province, street and postal code, with tag
        /// ids running in order from 0x3A26 to 0x3A2A.
        /// </summary>
        internal const String PR_COUNTRY = "http://schemas.microsoft.com/mapi/proptag/0x3A26001F";
        internal const String PR_LOCALITY = "http://schemas.microsoft.com/mapi/proptag/0x3A27001F";
        internal const String PR_STATE_OR_PROVINCE = "http://schemas.microsoft.com/mapi/proptag/0x3A28001F";
        internal const String PR_STREET_ADDRESS = "http://schemas.microsoft.com/mapi/proptag/0x3A29001F";
        internal const String PR_POSTAL_CODE = "http://schemas.microsoft.com/mapi/proptag/0x3A2A001F";
        internal const String PR_COMMENT = "http://schemas.microsoft.com/mapi/proptag/0x3004001F";
        internal const String PR_DISPLAYNAME = "http://schemas.microsoft.com/mapi/proptag/0x3001001F";
        internal const String PR_SENDER_SMTP_ADDRESS = "http://schemas.microsoft.com/mapi/proptag/0x5D01001F";
        internal const String PR_DEF_POST_MSGCLASS = "http://schemas.microsoft.com/mapi/proptag/0x36E5001E";
        internal const String PR_CONTAINER_CLASS = "http://schemas.microsoft.com/mapi/proptag/0x3613001F";

        //
        // Boolean(PT_BOOLEAN)
        //
        internal const String PR_ATTR_HIDDEN = "http://schemas.microsoft.com/mapi/proptag/0x10F4000B";

        //
        // String(PT_UNICODE)
        //
        internal const String PR_CALLBACK_TELEPHONE_NUMBER = "http://schemas.microsoft.com/mapi/proptag/0x3A02001F";
        /// <summary>
        /// These phone tags, together with PR_CALLBACK_TELEPHONE_NUMBER above, are exactly the ones
        /// TelephonePropTags lists. A new phone tag reaches callers of that property only if it is
        /// also added to the array.
        /// </summary>
        internal const String PR_BUSINESS_TELEPHONE_NUMBER = "http://schemas.microsoft.com/mapi/proptag/0x3A08001F";
        internal const String PR_HOME_TELEPHONE_NUMBER = "http://schemas.microsoft.com/mapi/proptag/0x3A09001F";
        internal const String PR_PRIMARY_TELEPHONE_NUMBER = "http://schemas.microsoft.com/mapi/proptag/0x3A1A001F";
        internal const String PR_BUSINESS2_TELEPHONE_NUMBER = "http://schemas.microsoft.com/mapi/proptag/0x3A1B001F";
        internal const String PR_CELLULAR_TELEPHONE_NUMBER = "http://schemas.microsoft.com/mapi/proptag/0x3A1C001F";
        internal const String PR_RADIO_TELEPHONE_NUMBER = "http://schemas.microsoft.com/mapi/proptag/0x3A1D001F";
        internal const String PR_CAR_TELEPHONE_NUMBER = "http://schemas.microsoft.com/mapi/proptag/0x3A1E001F";
        internal const String PR_OTHER_TELEPHONE_NUMBER = "http://schemas.microsoft.com/mapi/proptag/0x3A1F001F";
        internal const String PR_BEEPER_TELEPHONE_NUMBER = "http://schemas.microsoft.com/mapi/proptag/0x3A21001F";
        internal const String PR_PRIMARY_FAX_NUMBER = "http://schemas.microsoft.com/mapi/proptag/0x3A23001F";
        internal const String PR_BUSINESS_FAX_NUMBER = "http://schemas.microsoft.com/mapi/proptag/0x3A24001F";
        internal const String PR_HOME_FAX_NUMBER = "http://schemas.microsoft.com/mapi/proptag/0x3A25001F";
        internal const String PR_TELEX_NUMBER = "http://schemas.microsoft.com/mapi/proptag/0x3A2C001F";
        internal const String PR_ISDN_NUMBER = "http://schemas.microsoft.com/mapi/proptag/0x3A2D001F";
        internal const String PR_ASSISTANT_TELEPHONE_NUMBER = "http://schemas.microsoft.com/mapi/proptag/0x3A2E001F";
        internal const String PR_HOME2_TELEPHONE_NUMBER = "http://schemas.microsoft.com/mapi/proptag/0x3A2F001F";
        internal const String PR_TTYTDD_PHONE_NUMBER = "http://schemas.microsoft.com/mapi/proptag/0x3A4B001F";
        internal const String PR_COMPANY_MAIN_PHONE_NUMBER = "http://schemas.microsoft.com/mapi/proptag/0x3A57001F";

        /// <summary>
        /// Three tags with consecutive ids, one for each email slot from 1 to 3. They do not follow
        /// the PR_ naming of the others, and none of them is in TelephonePropTags.
        /// </summary>
        internal const String Email1OriginalDisplayName = "http://schemas.microsoft.com/mapi/proptag/0x8039001F";
        internal const String Email2OriginalDisplayName = "http://schemas.microsoft.com/mapi/proptag/0x803A001F";
        internal const String Email3OriginalDisplayName = "http://schemas.microsoft.com/mapi/proptag/0x803B001F";

        /// <summary>
        /// A property rather than a field: each read builds a new 19-element array. A caller may
        /// change or reorder its copy without affecting others, at the cost of one allocation per
        /// read.
        /// </summary>
        static internal String[] TelephonePropTags
        {
            get
            {
                // Entries follow the declaration order of the constants above, so a caller walking
                // the array sees the callback tag first and the company main tag last.
                return new String[]
                {
                    PR_CALLBACK_TELEPHONE_NUMBER,
                    PR_BUSINESS_TELEPHONE_NUMBER,
                    PR_HOME_TELEPHONE_NUMBER,
                    PR_PRIMARY_TELEPHONE_NUMBER,
                    PR_BUSINESS2_TELEPHONE_NUMBER,
                    PR_CELLULAR_TELEPHONE_NUMBER,
                    PR_RADIO_TELEPHONE_NUMBER,
                    PR_CAR_TELEPHONE_NUMBER,
                    PR_OTHER_TELEPHONE_NUMBER,
                    PR_BEEPER_TELEPHONE_NUMBER,
                    PR_PRIMARY_FAX_NUMBER,
                    PR_BUSINESS_FAX_NUMBER,
                    PR_HOME_FAX_NUMBER,
                    PR_TELEX_NUMBER,
                    PR_ISDN_NUMBER,
                    PR_ASSISTANT_TELEPHONE_NUMBER,
                    PR_HOME2_TELEPHONE_NUMBER,
                    PR_TTYTDD_PHONE_NUMBER,
                    PR_COMPANY_MAIN_PHONE_NUMBER
                };
            }
        }

    }
}
