/*
 * Bundles the values an action can draw on: an availability pair, a merged call, a contact, and
 * CRM lookup details (entries found, addin name, search number). Empty() returns an instance with
 * every property unset.
 */
using IXRIRIX.Common.Core;
using IXRIRIX.Domain.Models;

namespace Addin.Events.Actions
{
    public class CalculatedActionObject
    {
        public static CalculatedActionObject Empty()
        {
            return new CalculatedActionObject();
        }

        public AvailabilityPair Availability { get; set; }

        public MergedCallModel Call { get; set; }

        public ContactModel Contact { get; set; }

        public CrmObject Crm { get; set; }

        public class CrmObject
        {
            public int EntriesFound { get; set; }

            public string AddinName { get; set; }

            public string SearchNumber { get; set; }
        }
    }
}
