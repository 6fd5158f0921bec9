/*
 * Agent state picker. It holds the list of states and the selected one, raises ChangeAgentState to
 * request a change, and receives the last change time write-only.
 */
namespace IXRIRIX.Presentation.Fragments
{
    using System;
    using IXRIRIX.Common.Presentation;
    using IXRIRIX.Presentation.EventArgs;
    using IXRIRIX.Presentation.ViewModels;

    public interface IAgentStateFragment : IFragment
    {
        string SelectedAgentState { get; set; }

        event EventHandler<ChangeAgentStateViewModelAsyncEventArgs> ChangeAgentState;

        AgentStateViewModel[] AgentStates { get; set; }

        DateTime LastAgentStateChangedTime { set; }
    }
}
