/*
 * Per-call tracking state: id, last posted state, presence flag and latest host data.
 */
using System.Timers;
using IXRIRIX.Domain.Models;

namespace CrmAddin.Bravero
{
    class BraveroCall
    {
        public string CallId;
        public string LastStatus;
        public bool IsValid = true;
        public MergedCallModel LastCall;
    }
}
