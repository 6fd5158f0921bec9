/*
 * Read-only view of a call that CallSourceExtensions.ToActivityObject turns into an activity:
 * contacts, direction, state, timing, completion, id and custom string data.
 */
using System;
using System.Collections.Generic;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Domain.Models
{
    public interface ICallSourceModel
    {
        Dictionary<string, string> CustomData { get; }
        ContactModel CallerContact { get; }
        ContactModel CalledContact { get; }
        CallDirection Direction { get; }
        CallState CallState { get; }

        TimeSpan Duration { get; }

        DateTime StartTimeUtc { get; }

        bool Completed { get; }

        string Id { get; }
    }
}
