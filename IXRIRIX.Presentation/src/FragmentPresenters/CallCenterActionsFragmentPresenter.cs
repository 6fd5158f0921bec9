/*
 * Forwards call center actions from the attached fragment to the agent manager and reports
 * completion back through the event args. Join passes the view model's call center id with the
 * inverse of its joined flag, and Assist requests assistance.
 */
using System;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain.Managers;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Fragments;

namespace IXRIRIX.Presentation.FragmentPresenters
{
    public class CallCenterActionsFragmentPresenter : FragmentPresenter<ICallCenterActionsFragment>
    {
        private readonly IAgentManager _agentManager;

        public CallCenterActionsFragmentPresenter(IAgentManager agentManager, IViewPresenter parent)
            : base(parent)
        {
            _agentManager = agentManager;
        }

        protected override void OnDetachFragment()
        {
            base.OnDetachFragment();
            Fragment.CallCenterAction -= FragmentOnAction;
        }

        protected override void OnAttachFragment()
        {
            base.OnAttachFragment();
            Fragment.CallCenterAction += FragmentOnAction;
        }

        private async void FragmentOnAction(object sender, CallCenterActionViewModelAsyncEventArgs e)
        {
            // Unlike the call actions presenter, a declined start returns before the try, so
            // InvokeCompleted is not called.
            if (!await e.InvokeStarting()) return;

            System.Exception exception = null;

            try
            {
                // For Join, the flag is true when the view model has not joined and false when it
                // has.
                await (e.Action switch
                {
                    CallCenterAction.Join => _agentManager.Join(e.ViewModel.CallCenterModel.Id,
                        !e.ViewModel.HasJoined),
                    CallCenterAction.Assist => _agentManager.RequestAssistance(),
                    _ => throw new NotSupportedException(e.Action.ToString())
                }).ConfigureAwait(false);
            }
            catch (System.Exception ex)
            {
                exception = ex;
            }
            finally
            {
                // Completion carries the caught exception, or null on success, including
                // unsupported actions that throw inside the switch.
                OnFragment(f => e.InvokeCompleted(exception));
            }
        }
    }
}
