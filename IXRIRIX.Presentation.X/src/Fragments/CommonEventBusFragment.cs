using System;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.Services.EventBusMessages;

namespace IXRIRIX.Presentation.X.Fragments
{
    // Turns the CRM messages of the event bus into navigation to the contact, add-contact and dedup views.
    public class CommonEventBusFragment : BaseFragment, IEventBusFragment, ICommonActionsFragment
    {
        public event EventHandler<FragmentActionEventArgs> Action;

        public bool HandleEventBusMessage(IEventBusMessage obj)
        {
            switch (obj)
            {
                case CrmShowContactEventBusMessage m when m.Record != null:
                    Navigate("ViewRole.CrmContact", StateObject.New()
                        .Add("#CrmAddinId", m.Record.Addin.AddinId)
                        .Add("#CrmAddressBookRecordModel", m.Record));
                    return true;

                case CrmAddContactEventBusMessage m when m.Info != null:
                    Navigate("ViewRole.AddContact", StateObject.New()
                        .Add("#CrmContactInfoModel", m.Info)
                        .Add("#CallSourceModel", m.Call)
                        .Add("#DedupToken", m.DedupToken));
                    return true;

                case CrmAddContactEventBusMessage m when m.RecordType != null:
                    Navigate("ViewRole.CrmContact", StateObject.New()
                        .Add("#CrmAddinId", m.RecordType.AddinId)
                        .Add("#CrmAddinTypeId", m.RecordType.RecordTypeId));
                    return true;

                // Several records of one add-in match the call: the user picks one in the dedup view.
                case CrmActionEventBusMessage m when m.Action.IsMultiple:
                    Navigate("ViewRole.AddressBookDedup", StateObject.New()
                        .Add("#CrmAddinActionModel", m.Action)
                        .Add("#CallSourceModel", m.Call));
                    return true;

                default:
                    return false;
            }
        }

        private void Navigate(string role, StateObject state)
        {
            Action.Raise(this, FragmentActionEventArgs.Navigate(role, state));
        }
    }
}
