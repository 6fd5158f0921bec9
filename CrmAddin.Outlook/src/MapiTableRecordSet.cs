/*
 * Wraps a late-bound recordset object. The constructor caches its Fields collection, MoveNext and
 * Eof drive a forward loop, the indexer and ReadBool read one column by property tag string, and
 * Dispose closes the recordset and drops both references.
 */
using System;

namespace CrmAddin.Outlook
{
    class MapiTableRecordSet : IDisposable
    {
        private dynamic _recordset;
        private dynamic _fields;

        internal MapiTableRecordSet(dynamic recordset)
        {
            _recordset = recordset;
            // A null recordset throws here, so the null check in Dispose only matters for a
            // repeated Dispose.
            _fields = recordset.Fields;
        }

        internal void MoveNext()
        {
            _recordset.MoveNext();
        }

        internal Boolean Eof { get { return _recordset.EOF; } }

        internal dynamic Fields { get { return _fields; } }

        internal String this[String proptag]
        {
            get
            {
                dynamic field, value;
                try
                {
                    field = _fields(proptag);
                    value = field.Value;
                    // Convert.ToString turns a null field value into an empty string, so a missing
                    // text value reads as empty rather than null (passed as object: a dynamic null
                    // binds to Convert.ToString(string), which gives null).
                    return Convert.ToString((object)value);
                }
                finally
                {
                    value = null;
                    field = null;
                }
            }
        }

        public void Dispose()
        {
            // After Dispose, Fields is null, so reading through the indexer or ReadBool fails; a
            // second Dispose skips Close.
            _recordset?.Close();
            _fields = null;
            _recordset = null;
        }

        internal Boolean ReadBool(String proptag)
        {
            dynamic field, value;
            try
            {
                field = _fields(proptag);
                value = field.Value;
                // A value that is not a Boolean, including a null value, reads as false instead of
                // throwing a cast error.
                return (value is Boolean) && (Boolean) value;
            }
            finally
            {
                value = null;
                field = null;
            }
        }
    }
}
