/*
 * Async event data that only wraps an agent state view model through its base class.
 */
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.EventArgs
{
    public class ChangeAgentStateViewModelAsyncEventArgs : ViewModelAsyncEventArgs<AgentStateViewModel>
    {
        public ChangeAgentStateViewModelAsyncEventArgs(AgentStateViewModel agentStateViewModel) : base(agentStateViewModel) { }
    }
}
