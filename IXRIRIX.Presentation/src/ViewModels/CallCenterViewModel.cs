/*
 * Shows one call center with identity data copied from the model and live statistics: joined
 * state, queued calls, idle and staffed agents, and the longest wait time. The statistics have
 * private setters and carry FromBundle keys. Nothing in this class assigns them, and only the wait
 * time derives a second property, its translated text.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using IXRIRIX.Common;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain.Extensions;
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Presentation.ViewModels
{
    public class CallCenterViewModel : TranslatableViewModel
    {
        private bool _hasJoined;
        private int _callsInQueue;
        private int _agentsStaffedIdle;
        private int _agentsStaffed;
        private int _waitTime;
        private string _waitTimeStr;
        private string _translatedWaitTime;
        [NotNull]
        public CallCenterModel CallCenterModel { get; }
        public CallCenterViewModel([NotNull] CallCenterModel callCenterModel)
        {
            CallCenterModel = callCenterModel;
            Id = callCenterModel.Id;
            Name = callCenterModel.Name;
            // The phone number is preferred. The extension is used only when the phone number is
            // null; an empty phone number still wins.
            Tel = callCenterModel.PhoneNumber ?? callCenterModel.Extension;
            // Supervisors must not be null, or Any throws.
            HasSupervisors = callCenterModel.Supervisors.Any();
            Level = callCenterModel.Level;
        }

        public CallCenterLevel Level { get; }

        public bool HasSupervisors { get; }

        public string Name { get; }

        [FromBundle("HasJoined")]
        public bool HasJoined
        {
            get => _hasJoined;
            private set => SetField(ref _hasJoined, value, nameof(HasJoined));
        }

        public string Tel { get; }

        public string TranslatedWaitTime
        {
            get => _translatedWaitTime;
            private set => SetField(ref _translatedWaitTime, value, nameof(TranslatedWaitTime));
        }

        [FromBundle("LongestWaitTime")]
        public int WaitTime
        {
            get => _waitTime;
            private set
            {
                if (SetField(ref _waitTime, value, nameof(WaitTime)))
                {
                    // Wait time is in milliseconds, and zero or less shows as empty text. For
                    // example, 90000 is translated as a 1.5-minute TimeSpan.
                    TranslatedWaitTime = value > 0 ? TranslateDuration(TimeSpan.FromMilliseconds(_waitTime)) : string.Empty;
                }
            }
        }

        [FromBundle("NumCallsInQueue")]
        public int CallsInQueue
        {
            get => _callsInQueue;
            private set => SetField(ref _callsInQueue, value, nameof(CallsInQueue));
        }

        [FromBundle("NumStaffedAgentsIdle")]
        public int AgentsStaffedIdle
        {
            get => _agentsStaffedIdle;
            private set
            {
                SetField(ref _agentsStaffedIdle, value, nameof(AgentsStaffedIdle));
            }
        }

        [FromBundle("NumAgentsStaffed")]
        public int AgentsStaffed
        {
            get => _agentsStaffed;
            private set
            {
                SetField(ref _agentsStaffed, value, nameof(AgentsStaffed));
            }
        }
    }
}
