/*
 * Turns call action requests from the attached fragment into calls on the merged call hub manager.
 * Attaching subscribes the handler to the fragment's CallAction event, and detaching removes it.
 * For each request the handler first asks the event args whether to start. It then runs the
 * matching manager operation on the thread pool and finally reports completion, with any caught
 * exception, back through the event args. For blind transfer, consult transfer and conference
 * start, only the default kind performs the operation; the other kinds only hold or unhold all
 * calls, and only when branding enables auto consult hold.
 */
using System;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain.Managers;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Fragments;

namespace IXRIRIX.Presentation.FragmentPresenters
{
    public class CallActionsFragmentPresenter : FragmentPresenter<ICallActionsFragment>
    {
        private readonly IMergedCallHubManager _callHubManager;

        public CallActionsFragmentPresenter(IMergedCallHubManager callHubManager, IViewPresenter parent)
            : base(parent)
        {
            _callHubManager = callHubManager;
        }

        protected override void OnDetachFragment()
        {
            base.OnDetachFragment();
            Fragment.CallAction -= FragmentOnCallAction;
        }

        protected override void OnAttachFragment()
        {
            base.OnAttachFragment();
            Fragment.CallAction += FragmentOnCallAction;
        }

        private Task AutoHoldUnhold(bool hold)
        {
            // When the branding switch is off this returns an already completed task, so the
            // non-default steps of transfers and conference start do nothing.
            if (!Branding.Behaviour.AutoConsultHold.Value) return Task.CompletedTask;
            return hold ? _callHubManager.HoldAllCalls() : _callHubManager.UnholdAllCalls();
        }


        /// <summary>
        /// Nothing awaits this async void handler, so every failure is caught below and handed to
        /// InvokeCompleted instead of escaping.
        /// </summary>
        private async void FragmentOnCallAction(object sender, CallActionEventArgs e)
        {
            System.Exception exception = null;

            try
            {
                // The return sits inside the try, so a declined start still runs the finally block
                // and reports completion with a null exception.
                if (!await e.InvokeStarting()) return;
                
                // Each branch wraps the manager call in Task.Run and the chosen task is awaited
                // once; an unknown action throws NotSupportedException while the switch is
                // evaluated, and the catch below records it.
                await (e.Action switch
                {
                    CallAction.Answer => Task.Run(() => _callHubManager.Answer(e.Call.MergedCall)),
                    CallAction.Hangup => Task.Run(() => _callHubManager.Hangup(e.Call.MergedCall)),
                    CallAction.Unhold => Task.Run(() => _callHubManager.Unhold(e.Call.MergedCall)),
                    CallAction.Hold => Task.Run(() => _callHubManager.Hold(e.Call.MergedCall)),
                    CallAction.Mute => Task.Run(() => _callHubManager.Mute(e.Call.MergedCall)),
                    CallAction.Unmute => Task.Run(() => _callHubManager.Unmute(e.Call.MergedCall)),
                    CallAction.TransferBlind => Task.Run(async () =>
                    {
                        // The default kind carries out the operation with e.Tel; any other kind
                        // falls through to AutoHoldUnhold.
                        if (e.Kind == EventArgs.CallActionEventArgs.ActionKind.Default)
                        {
                            await _callHubManager.TransferBlind(e.Call.MergedCall, e.Tel);
                            return;
                        }

                        // hold is true only for BeforeAction, so BeforeAction holds all calls and
                        // every other non-default kind unholds them.
                        await AutoHoldUnhold(e.Kind == EventArgs.CallActionEventArgs.ActionKind.BeforeAction);
                    }),
                    CallAction.TransferConsult => Task.Run(async () =>
                    {
                        if (e.Kind == EventArgs.CallActionEventArgs.ActionKind.Default)
                        {
                            await _callHubManager.TransferConsult(e.Call.MergedCall, e.Tel);
                            return;
                        }

                        await AutoHoldUnhold(e.Kind == EventArgs.CallActionEventArgs.ActionKind.BeforeAction);
                    }),
                    CallAction.ConferenceStart => Task.Run(async () =>
                    {
                        if (e.Kind == EventArgs.CallActionEventArgs.ActionKind.Default)
                        {
                            await _callHubManager.ConferenceStart(e.Call.MergedCall, e.Tel);
                            return;
                        }

                        await AutoHoldUnhold(e.Kind == EventArgs.CallActionEventArgs.ActionKind.BeforeAction);
                    }),
                    CallAction.TransferComplete => Task.Run(() => _callHubManager.TransferComplete(e.Call.MergedCall)),
                    CallAction.Conference => Task.Run(() => _callHubManager.Conference(e.Call.MergedCall)),
                    CallAction.TransferCancel => Task.Run(() => _callHubManager.TransferCancel(e.Call.MergedCall)),
                    CallAction.SendDigits => Task.Run(() => _callHubManager.SendDigits(e.Call.MergedCall, e.Tel)),
                    CallAction.Deflect => Task.Run(() => _callHubManager.Deflect(e.Call.MergedCall, e.Tel)),
                    _ => throw new NotSupportedException(e.Action.ToString())
                }).ConfigureAwait(false);
            }
            catch (System.Exception ex)
            {
                exception = ex;
            }
            finally
            {
                // Runs whether the action succeeded, failed or was declined at start; exception
                // stays null on success.
                OnFragment(f => e.InvokeCompleted(exception));
            }
        }

        public CallActionsFragmentPresenter(IViewPresenter parent)
            : base(parent)
        {
        }
    }
}
