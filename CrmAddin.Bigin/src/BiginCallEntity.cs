using JetBrains.Annotations;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Bigin.Api
{
    /// <summary>
    /// Holds the fields of a Bigin call record. Unlike the company entity, it cannot be turned into
    /// address-book fields.
    /// </summary>
    public class BiginCallEntity : BiginEntity
    {
        public string Call_Duration { get; set; }
        public string Caller_ID { get; set; }
        public string Id { get; set; }
        [CanBeNull]
        public Lookup Who_Id { get; set; }
        public string Call_Start_Time { get; set; }
        public string Subject { get; set; }
        public string Call_Agenda { get; set; }
        public string Call_Type { get; set; }
        public string Dialled_Number { get; set; }

        /// <summary>
        /// Always throws NotSupportedException, so callers must not ask a call entity for
        /// address-book fields.
        /// </summary>
        public override IEnumerable<AddressBookField> GetABFields()
        {
            throw new NotSupportedException();
        }
    }
}
