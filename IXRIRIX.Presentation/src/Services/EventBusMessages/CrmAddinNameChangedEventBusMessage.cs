/*
 * Event bus message announcing that a CRM add-in was renamed, carrying the add-in and its new
 * name.
 */
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Presentation.Services.EventBusMessages
{
    public class CrmAddinNameChangedEventBusMessage : EventBusMessage
    {
        public CrmAddinModel Addin { get; }

        public string NewName { get; }

        public CrmAddinNameChangedEventBusMessage(CrmAddinModel addin, string newName)
        {
            Addin = addin;
            NewName = newName;
        }
    }
}
