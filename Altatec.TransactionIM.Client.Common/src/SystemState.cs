/*
 * Snapshot of the active module, selected patients and lock state. ActiveModule turns an assigned
 * null into an empty string, but it stays null until first assigned because the field has no
 * initialiser.
 */
using System;
using System.Collections.Generic;

namespace Altatec.TransactionIM.Client.Common
{
    [Serializable]
    public class SystemState
    {
        private string _activeModule;

        public string ActiveModule
        {
            get { return _activeModule; }
            set { _activeModule = (value ?? string.Empty); }
        }

        public List<PatientIdentifier> PatientIdentifiers { get; set; }

        public bool IsSessionLocked { get; set; }
    }
}
