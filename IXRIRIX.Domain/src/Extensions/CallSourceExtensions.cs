/*
 * Converts any call source into a CallActivityObject2 for CRM add-ins, copying call fields and
 * mapping both parties through CreateContactObject.
 */
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Domain.Models;
using System.Linq;

namespace IXRIRIX.Domain.Extensions
{
    public static class CallSourceExtensions
    {
        /// <summary>
        /// CustomData becomes a new dictionary via ToDictionary, or null when absent; Answered is
        /// set only for a MergedCallModel, true when any of its calls was answered, and null for
        /// other call types or when Calls is null.
        /// </summary>
        public static ActivityObject ToActivityObject(this ICallSourceModel call)
        {
            return new CallActivityObject2(){
                CallId = call.Id,
                Caller = CreateContactObject(call.CallerContact),
                Called = CreateContactObject(call.CalledContact),
                Start = call.StartTimeUtc,
                Duration = call.Duration,
                Direction = call.Direction,
                CustomData = call.CustomData?.ToDictionary(d => d.Key, d => d.Value),
                Answered = (call as MergedCallModel)?.Calls?.Any(cm => cm.IsAnswered),
                Completed = call.Completed
            };
        }

        private static ActivityContact CreateContactObject(ContactModel m)
        {
            // A missing party yields a null contact instead of throwing.
            if(m == null) return null;
            return new ActivityContact(){
                DisplayName = m.DisplayName,
                FirstName = m.FirstName,
                LastName = m.LastName,
                Email = m.Email,
                Ddi = m.Ddi,
                Department = m.Department,
                DialString = m.DialString,
                DisplayTel = m.DisplayTel,
                GroupId = m.GroupId,
                IsExternal = m.IsExternal
            };
        }
    }
}
