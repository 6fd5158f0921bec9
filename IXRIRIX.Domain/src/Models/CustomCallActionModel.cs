/*
 * Describes a custom action offered for a merged call: fixed action and call ids plus a display
 * label and icon.
 */
using IXRIRIX.Common;
using IXRIRIX.Common.Graphics;

namespace IXRIRIX.Domain.Models
{
    public class CustomCallActionModel
    {
        public CustomCallActionModel(string actionId, string mergedCallId)
        {
            ActionId = actionId;
            MergedCallId = mergedCallId;
        }

        public string ActionId { get; }
        public string MergedCallId { get; }

        /// <summary>
        /// Unlike the ids, Label and Icon can be set after construction.
        /// </summary>
        public string Label { get; set; }
        public RawImage Icon { get; set; }
    }
}
