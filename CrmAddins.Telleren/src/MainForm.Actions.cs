/*
 * Runs the CRM addin action attached to the node selected in the log tree, but first checks that
 * the loaded addin both declares and implements the feature that action needs. The selected node's
 * tag is rebuilt as a new AddinAction whose record goes through MakeRecordRef. The action is then
 * gated by its name against the addin's CrmAddinActionFeatureParameters attribute and interfaces,
 * and dispatched by SpecialKind. Progress, timings and failures all go through LogEvent, and any
 * exception ends as one "ACTION FAILED" entry.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Preferences;
using IXRIRIX.Common.Util;
using IXRIRIX.Domain;
using IXRIRIX.Presentation.Windows;
using IXRIRIX.Presentation.Windows.Screens;
using IXRIRIX.Presentation.Windows.Screens.WorkflowStates;

namespace CrmAddins.Telleren
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Compares the addin type's full name with settings.LastAddinId using ordinal,
        /// case-sensitive matching. A missing Type or TypeFullName gives a null bool, which
        /// GetValueOrDefault turns into false.
        /// </summary>
        private bool IsLastSelectedAddin(CrmAddinInfo addin)
        {
            bool? matches = addin.Type?.TypeFullName?.Equals(settings.LastAddinId, StringComparison.Ordinal);
            bool isLast = matches.GetValueOrDefault();

            return isLast;
        }

        /// <summary>
        /// Being an async void event handler, it has no caller that could observe an exception, so
        /// every step sits inside the try and failures are logged by the catch.
        /// </summary>
        private async void button_AddinAction_ClickAsync(object sender, EventArgs e)
        {
            try
            {
                var action = (LogTreeView.SelectedNode?.Tag as AddinAction);
                // Only the record is replaced, by the reference MakeRecordRef builds; the action
                // name and kind are kept. Later branches still read action.Record, the original
                // record, for call data and for the edit form.
                var nAction = new AddinAction(MakeRecordRef(action.Record), action.Action, action.SpecialKind);

                // feat is null when the addin class carries no such attribute. Each check below
                // treats a null feat as permitting the action, leaving only the interface check.
                var feat = (CrmAddinActionFeatureParametersAttribute)this._addin.GetType().GetCustomAttribute(typeof(CrmAddinActionFeatureParametersAttribute));

                // The "ShowRecord" prefix also covers "ShowRecordInEditMode". The exact
                // "CreatePhoneActivity" test must come before the StartsWith branch: the exact
                // name is gated by CanCreateActivity, while any longer name beginning with it is
                // gated by CanShowActivity.
                if (nAction.Action.StartsWith("ShowRecord"))
                {
                    // CanShowRecord = false blocks only address-book records of Default kind.
                    // ApplicationToPerform actions, which this form handles itself, still pass.
                    if (nAction.Record is AddressBookRecord && feat != null && !feat.CanShowRecord && nAction.SpecialKind == AddinActionKind.Default)
                    {
                        throw new NotSupportedException("Will not show record - [CrmAddinActionFeatureParameters(CanShowRecord)] is false!");
                    }

                    if (!(this._addin is IActionFeature))
                    {
                        throw new NotSupportedException("Will not show record - addin does not implement IActionFeature!");
                    }
                }
                else if (nAction.Action == "CreatePhoneActivity")
                {
                    if (feat != null && !feat.CanCreateActivity)
                    {
                        throw new NotSupportedException("Will not create activity - [CrmAddinActionFeatureParameters(CanCreateActivity)] is false!");
                    }
                    if (!(this._addin is IActivityActionFeature))
                    {
                        throw new NotSupportedException("Will not create activity - addin does not implement IActivityActionFeature!");
                    }
                }
                else if (nAction.Action.StartsWith("CreatePhoneActivity"))
                {
                    if (feat != null && !feat.CanShowActivity)
                    {
                        throw new NotSupportedException("Will not create and show/edit activity - [CrmAddinActionFeatureParameters(CanShowActivity)] is false!");
                    }
                    if (!(this._addin is IActivityActionFeature))
                    {
                        throw new NotSupportedException("Will not create and show/edit activity - addin does not implement IActivityActionFeature!");
                    }
                }

                LogEvent($"Doing action '{nAction.Action}'...");
                var swDuration = Stopwatch.StartNew();

                // CallAction collects call data before calling the addin, Default hands the action
                // straight to the addin, and ApplicationToPerform is handled in this form; any
                // other kind throws.
                if (nAction?.SpecialKind == AddinActionKind.CallAction)
                {
                    // A null result is treated as a cancel: it is logged with the elapsed time and
                    // nothing is sent to the addin.
                    var callObject = GetCallActivityData(action.Record);

                    if (callObject == null)
                    {
                        LogEvent($"Activity action cancelled after {swDuration.Elapsed}");
                        return;
                    }

                    // ConfigureAwait(true) resumes on the UI thread, so LogEvent and the form's
                    // controls are touched from the thread that owns them.
                    var newRecordRef = await (_addin as IActivityActionFeature).DoActivityAction(nAction, callObject).ConfigureAwait(true);

                    LogEvent($"Did activity action in {swDuration.Elapsed}", newRecordRef);
                }
                else if (nAction?.SpecialKind == AddinActionKind.Default)
                {
                    await (_addin as IActionFeature).DoAction(nAction).ConfigureAwait(true);

                    LogEvent($"Did action in {swDuration.Elapsed}", nAction);
                }
                else if (nAction?.SpecialKind == AddinActionKind.ApplicationToPerform)
                {
                    // Only these two names are handled in-form, and the bool selects edit mode.
                    // The cast requires the original record to be an AddressBookRecord, otherwise
                    // the catch logs the failure.
                    if (nAction.Action == "ShowRecord" || nAction.Action == "ShowRecordInEditMode")
                    {
                        await ShowAbrEditFormAsync((AddressBookRecord)action.Record, nAction.Action == "ShowRecordInEditMode").ConfigureAwait(true);

                        LogEvent($"Did action in {swDuration.Elapsed}", nAction);
                    }
                    else
                    {
                        throw new NotSupportedException($"Action {nAction.Action} ApplicationToPerform is not supported by TELLEREN.");
                    }

                }
                else
                {
                    throw new NotSupportedException($"Action SpecialKind ({nAction?.SpecialKind}) is not supported by TELLEREN.");
                }
            }
            catch (Exception ex)
            {
                LogEvent("ACTION FAILED", ex);
            }
        }
    }
}
