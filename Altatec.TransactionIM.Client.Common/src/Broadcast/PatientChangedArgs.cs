/*
 * Broadcast payload listing patient identifiers, each one a token plus its identification type.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;


namespace Altatec.TransactionIM.Client.Common.Broadcast
{
    [Serializable]
    public class PatientChangedArgs : BroadcastArgs
    {
        public List<PatientIdentifier> PatientIdentifiers { get; set; }
    }
}
