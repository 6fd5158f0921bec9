/*
 * Builds an address book record from a DealerSocket XML body. Derived record types supply the path
 * to the record id, the path to the main body, and the two descriptor arrays that GetAbrFrom
 * walks. Single-value fields are read once each and repeated fields once per matching container.
 * Parse failures inside the body are logged rather than thrown.
 */
using System;

using System.Collections.Generic;
using System.Xml.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;

namespace CrmAddin.DealerSocket.Api {
    internal abstract class DealerSocketRecordType : AddressBookRecordType {
        
        /// <summary>
        /// _fields ids are a child name or a backslash path; _manyFields ids are read as container
        /// and child, using the first two backslash segments.
        /// </summary>
        protected AddressBookFieldDescriptor[] _fields, _manyFields;
        
        protected abstract string IdPath { get; }
        public abstract string MainBodyPath { get; }

        public bool SupportsShowRecord => true;

        public bool SupportsShowRecordInEditMode => false;

        public bool SupportsCreatePhoneActivity => true;

        public bool SupportsCreatePhoneActivityAndShow => false;

        public bool SupportsCreatePhoneActivityAndEdit => false;

        public DealerSocketRecordType(ICrmAddin addin, string id, string name, bool canCreate) : base(addin, id, name, canCreate, false, null, false){}

        internal AddressBookRecord GetAbrFrom(XElement body) {
            List<AddressBookField> abr = new List<AddressBookField>();
            // This read sits outside the try, so a failure here reaches the caller instead of
            // being logged.
            string id = body.ElementByPath(IdPath).Value;
            string lastfield = "";
            try {
                XElement contactbody = body.ElementByPath(MainBodyPath);
                foreach (AddressBookFieldDescriptor field in _fields) {
                    lastfield = field.Id;
                    string val;
                    // Ids with a backslash resolve as paths; plain ids resolve as direct children
                    // in the StarStandard namespace.
                    if (field.Id.Contains("\\")) {
                        val = contactbody.ElementByPath(field.Id)?.Value;
                    } else {
                        val = contactbody.Element(DealerSocketNamespaces.StarStandard + field.Id)?.Value;
                    }
                    if (!string.IsNullOrEmpty(val)) {
                        abr.Add(new AddressBookField(field, val));
                    }
                }
                foreach (AddressBookFieldDescriptor field in _manyFields) {
                    lastfield = field.Id;
                    string containerid = field.Id.Split('\\')[0];
                    string multiid = field.Id.Split('\\')[1];
                    // One field is added per container even when its child is missing, so two
                    // containers give two fields, possibly with null values.
                    foreach (XElement e in contactbody.Elements(DealerSocketNamespaces.StarStandard + containerid) ) {
                        XElement val = e.Element(DealerSocketNamespaces.StarStandard + multiid);
                        abr.Add(new AddressBookField(field, val?.Value));
                    }
                }

            } catch (Exception ex) {
                // Fields gathered before the failure are kept, so a partial record is still
                // returned.
                Logger.Exception(ex, "Failed to parse " + Id + " xml body - lastfield " + lastfield);
            }
            // The key joins the type Id and the record id with a colon.
            return new AddressBookRecord(this, $"{Id}:{id}", abr.ToArray());
        }
    }
}
