/*
 * Wraps one break reason, copying its id and description. UnavailableAgentStateViewModel reads
 * both to build an unavailable agent state.
 */
using JetBrains.Annotations;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Presentation.ViewModels
{
    public class BreakReasonViewModel : ViewModel
    {
        [NotNull]
        public BreakReasonInfoModel BreakReason { get; }
        public BreakReasonViewModel([NotNull] BreakReasonInfoModel breakReason)
        {
            Id = breakReason.Id;
            BreakReason = breakReason;
            Description = breakReason.Description;
        }
        public string Description { get; }
    }
}
