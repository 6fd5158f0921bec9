/*
 * Turns contacts from the add-in's session into cursor "Added" operations, one page per MoveNext
 * call. The constructor initializes the session cache first.
 */
using CrmAddin.Outlook.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
namespace CrmAddin.Outlook
{
    public class OutlookCursor : ICursor
    {
        private readonly OutlookAddin _addin;
        private readonly CursorParameters _parameters;

        public OutlookCursor(OutlookAddin addin, CursorParameters parameters)
        {
            _addin = addin;
            _parameters = parameters;
            _addin.Session.InitializeCache();
        }

        public Task<CursorOperation[]> MoveNext(CancellationToken ct)
        {
            // A negative MaxPageSize falls back to 20 items, so -1 requests 20. Zero is passed
            // through unchanged.
            var contacts = _addin.Session.GetItems(_parameters.MaxPageSize < 0 ? 20 : _parameters.MaxPageSize);

            var rt = new List<CursorOperation>(contacts.Count());

            foreach (var r in contacts)
            {
                // On cancellation the loop stops and returns the records converted so far, without
                // throwing.
                if (ct.IsCancellationRequested) break;

                var x = _addin.OutlookContactToAddressBookRecord(r, true, false);

                var img = x.Fields.FirstOrDefault(f => f.Descriptor == AddressBookFieldDescriptor.Picture);

                // The picture is filled in only when the converted record already has a Picture
                // field.
                if (img != null) img.Value = _addin.GetContactPicture(r);

                rt.Add(new CursorOperation(CursorOperationType.Added, x));
            }

            // All work runs synchronously, so the result comes back as an already completed task.
            return Task.FromResult(rt.ToArray());
        }
    }
}
