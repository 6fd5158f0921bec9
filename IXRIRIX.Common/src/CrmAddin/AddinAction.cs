/*
 * Describes one action offered for an addin record: the record it acts on, an action string
 * (CommonActions holds the shared ones), a kind and an optional URL. Display text and images are
 * set after construction.
 */
#region Using Directives

using IXRIRIX.Common.Graphics;

#endregion

namespace IXRIRIX.Common.CrmAddin
{
    public class AddinAction
    {
        /// <summary>
        /// Kind defaults to AddinActionKind.Default and url to null, so callers pass only what they
        /// need.
        /// </summary>
        public AddinAction(AddinRecord record, string action, AddinActionKind kind = AddinActionKind.Default, string url = null)
        {
            Record = record;
            Action = action;
            SpecialKind = kind;
            Url = url;
        }

        public AddinRecord Record { get; }
        public string DisplayText { get; set; }
        public string Action { get; }
        public AddinActionKind SpecialKind { get; }
        public ImageSet ImageSet { get; set; }
        public string Url { get; }

        /// <summary>
        /// Returns null until DisplayText has been assigned.
        /// </summary>
        public override string ToString() => DisplayText;

        public static class CommonActions
        {
            public const string ShowRecord = "ShowRecord";
            public const string ShowRecordInEditMode = "ShowRecordInEditMode";
            public const string CreatePhoneActivity = "CreatePhoneActivity";
            public const string CreatePhoneActivityAndShow = "CreatePhoneActivityAndShow";
            public const string CreatePhoneActivityAndEdit = "CreatePhoneActivityAndEdit";
        }
    }

}
