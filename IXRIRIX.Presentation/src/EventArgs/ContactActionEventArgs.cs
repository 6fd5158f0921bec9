/*
 * Pairs a CRM add-in action with the contact it applies to. Handlers may replace Contact, while
 * Action stays fixed after construction.
 */
namespace IXRIRIX.Presentation.EventArgs
{
    using System;
    using IXRIRIX.Presentation.ViewModels;

    public class ContactActionEventArgs : System.EventArgs
    {
        public ContactActionEventArgs(CrmAddinActionViewModel action, ContactViewModel contact)
        {
            Action = action;
            Contact = contact;
        }

        public ContactViewModel Contact { get; set; }

        public CrmAddinActionViewModel Action { get; }
    }
}
