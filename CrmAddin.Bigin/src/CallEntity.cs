/*
 * Holds a call record's fields as typed properties on top of BiginEntity, including the linked
 * record as a Lookup in Who_Id. Calls have no address book form, so asking for their address book
 * fields throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Bigin.Api
{
    public class CallEntity : BiginEntity
    {
        public string Call_Duration { get; set; }
        public string Description { get; set; }
        public string Caller_ID { get; set; }
        public string Id { get; set; }
        public Lookup Who_Id { get; set; }
        public string Call_Start_Time { get; set; }
        public string Subject { get; set; }
        public string Call_Type { get; set; }
        public string Dialled_Number { get; set; }

        public override IEnumerable<AddressBookField> GetABFields()
        {
            throw new NotSupportedException();
        }
    }
}
