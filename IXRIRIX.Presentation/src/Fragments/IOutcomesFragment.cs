using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.Fragments
{
    /// <summary>
    /// View to handle user request for behaviour after a call termination.
    /// </summary>
    public interface IOutcomesFragment : IFragment
    {
        /// <summary>
        /// Filled by the presenter with the choices offered once a call has ended.
        /// </summary>
        OutcomeViewModel[] Outcomes { get; set; }
        /// <summary>
        /// Raised when the user picks an outcome; the args are asynchronous, so the handler may
        /// finish after the event returns.
        /// </summary>
        event System.EventHandler<SetOutcomeViewModelAsyncEventArgs> SetOutcome;
    }
}
