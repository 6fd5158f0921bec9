/*
 * Builds the Zendesk settings form and moves values between its controls and a ZendeskSettings
 * object held in _currentSettings. LoadConfig must run before SaveConfig or the status lookup,
 * because it is the only place that assigns _currentSettings. LoadConfig fills the controls and,
 * when subdomain, email and password are all present, starts listing ticket statuses in the
 * background. The status list comes from the Zendesk API using the credentials currently typed in
 * the form, either from that background start or from the List statuses button, and the saved
 * status is then reselected. SaveConfig copies the controls back and turns the chosen status into
 * a custom status id and a status category.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Storage;

using Button = IXRIRIX.Common.CrmAddin.Button;
using OptionList = IXRIRIX.Common.CrmAddin.OptionList;
using TextBox = IXRIRIX.Common.CrmAddin.TextBox;

namespace CrmAddin.Zendesk
{
    public class ZendeskConfig : CrmConfiguration
    {
        /// <summary>
        /// Controls in the order they are shown; CreateControls fills this list.
        /// </summary>
        readonly List<BaseControl> _controls = new List<BaseControl>();
        TextBox                    _subdomain;
        TextBox                    _email;
        Tip                        _tokenTip;
        TextBox                    _password;
        OptionButton               _slowSearch;
        OptionButton               _partnerPop;
        OptionButton               _publicComment;
        OptionList                 _ticketStatus;
        Button                     _listStatuses;
        Tip                        _error;
        /// <summary>
        /// Null until LoadConfig runs; SaveConfig and ListStatusesAsync dereference it without
        /// checks.
        /// </summary>
        ZendeskSettings?           _currentSettings;

        /// <summary>
        /// Returns a new array on each call, so callers cannot change the list itself.
        /// </summary>
        public override BaseControl[] Controls => _controls.ToArray();

        public override Task SaveConfig(IKeyValueStorage? storage)
        {
            _currentSettings!.Subdomain         = _subdomain.Value;
            _currentSettings!.Email             = _email.Value;
            _currentSettings!.Password          = _password.Value;
            _currentSettings.SlowSearch         = _slowSearch.Selected;
            _currentSettings.PartnerPop         = _partnerPop.Selected;
            _currentSettings.PublicTicketComment = _publicComment.Selected;

            // The option list items carry Api.CustomStatus objects as values, so an empty
            // selection or a value of another type gives null here.
            var selected = _ticketStatus.Value as Api.CustomStatus;

            if (selected != null)
            {
                // A default status is saved as its category alone, with no id, so
                // ListStatusesAsync later reselects whichever status is the default for that
                // category; a non-default status keeps its own id.
                if (selected.Default)
                {
                    _currentSettings.TicketCustomStatusId = null;
                }
                else
                {
                    _currentSettings.TicketCustomStatusId = selected.Id;
                }

                _currentSettings.TicketStatusCategory = selected.StatusCategory;
            }
            else
            {
                // With nothing selected, both fields are cleared and the ticket status is left
                // unset.
                _currentSettings.TicketStatusCategory = null;
                _currentSettings.TicketCustomStatusId = null;

            }

            // Persistence is handed to ZendeskSettings.SaveTo, with storage asserted as non-null.
            return _currentSettings.SaveTo(storage!);
        }

        public override async Task LoadConfig(IKeyValueStorage? storage)
        {
            // A null storage gives fresh defaults instead of reading; ConfigureAwait(true) resumes
            // on the calling context before the controls are written.
            _currentSettings = storage is null
                ? new ZendeskSettings()
                : await ZendeskSettings.LoadAsync(storage)
                                       .ConfigureAwait(true);

            // Each control falls back to an empty string or false when the loaded value is null.
            _subdomain.Value         = _currentSettings?.Subdomain            ?? "";
            _email.Value             = _currentSettings?.Email                ?? "";
            _password.Value          = _currentSettings?.Password             ?? "";
            _slowSearch.Selected     = _currentSettings?.SlowSearch           ?? false;
            _partnerPop.Selected     = _currentSettings?.PartnerPop           ?? false;
            _publicComment.Selected  = _currentSettings?.PublicTicketComment ?? false;
            // Statuses are fetched automatically only when all three credentials are filled in,
            // because the API client is built from them.
            if (!string.IsNullOrEmpty(_subdomain.Value) &&
                 !string.IsNullOrEmpty(_email.Value   ) &&
                 !string.IsNullOrEmpty(_password.Value))
            {
                        // Started without being awaited, so LoadConfig returns before the network
                        // call ends; any error is shown through the _error tip by
                        // ListStatusesAsync.
                        Task.Run(async () =>
                    {
                        await ListStatusesAsync().ConfigureAwait(true);
                    }); 
            }
        }

        #region Constructor and related

        public ZendeskConfig(ZendeskAddin addin)
            : base(addin)
        {
            // The controls exist from construction, before any LoadConfig call fills them.
            CreateControls();
        }
        #endregion

        private void CreateControls()
        {
            _subdomain = new TextBox
            {
                Label = "Subdomain"
            };
            _email = new TextBox
                     {
                         Label = "Email address"
                     };
            _tokenTip = new Tip
                        {
                            Value = "Append \"/token\" to email address to use an API token instead of a password"
                        };

            _password = new TextBox
                        {
                            Label      = "Password",
                            IsPassword = true,
                        };
            _slowSearch = new OptionButton
                          {
                              Label = "Fuzzy number/phrase matching (slower)"
                          };
            _partnerPop = new OptionButton
                          {
                              Label = "Talk Partner Edition popping"
                          };
            _publicComment = new OptionButton
                             {
                                 Label = "Create tickets with a public comment"
                             };

            // Starts with no items; ListStatusesAsync fills it with statuses from the server.
            _ticketStatus = new OptionList(Array.Empty<Api.CustomStatus>())
                            {
                                Label = "Status of created tickets",
                            };
            _listStatuses = new Button
                            {
                                Label = "List statuses"
                            };
            _listStatuses.Clicked += ListStatuses_Clicked;
            _error                =  new Tip();

            // Clearing first keeps the list free of duplicates if this method runs again.
            _controls.Clear();
            _controls.AddRange(new BaseControl[]
                               {
                                   _subdomain, _email, _tokenTip, _password,
                                   _slowSearch, _partnerPop, _publicComment,
                                   _ticketStatus, _listStatuses,
                                   _error
                               }
                              );
        }

        /// <summary>
        /// The button is disabled while the request runs so it cannot be clicked twice, and the
        /// finally block enables it again whatever happens.
        /// </summary>
        private async void ListStatuses_Clicked(Object? sender,
                                                EventArgs? e)
        {
            try
            {
                _listStatuses.Enabled = false;
                await ListStatusesAsync().ConfigureAwait(true);
            }
            finally
            {
                _listStatuses.Enabled = true;
            }
        }

        private async Task ListStatusesAsync()
        {
            try
            {
                var addin  = (ZendeskAddin)Addin;
                // Uses the values typed in the form, not the saved settings, so credentials can be
                // tried before saving.
                var client = new Api.Client(addin.CreateHttpClient(_subdomain.Value, _email.Value, _password.Value));

                Api.CustomStatus? selected = null;

                Api.CustomStatusesResult statusesResult = await client.ListCustomStatusesAsync().ConfigureAwait(true);
                // The list is cleared only after the request succeeds, so a failed request leaves
                // the old items in place.
                _ticketStatus.Items.Clear();

                // A blank first entry built from Api.CustomStatus.Empty, with an empty label.
                _ticketStatus.Items.Add(new OptionList.ListItem(Api.CustomStatus.Empty, "", false, _ticketStatus));

                foreach (var customStatus in statusesResult.CustomStatuses)
                {
                    var l = new OptionList.ListItem(customStatus, customStatus.AgentLabel, false, _ticketStatus);

                    // Reselects the saved choice: with no saved id, the default status of the
                    // saved category matches; otherwise the status whose id equals the saved id
                    // does. For example, a saved id of null with category "open" picks that
                    // category's default status. If several match, the last one seen wins; if none
                    // match, the selection is left unchanged.
                    if ((_currentSettings!.TicketCustomStatusId == null &&
                         _currentSettings.TicketStatusCategory == customStatus.StatusCategory &&
                         customStatus.Default) ||
                        customStatus.Id == _currentSettings.TicketCustomStatusId)
                    {
                        selected = customStatus;
                    }
                    _ticketStatus.Items.Add(l);
                }

                if (selected != null)
                {
                    _ticketStatus.SelectedValues = new [] { selected };
                }
            }
            catch (Exception exception)
            {
                // Failures are logged and shown in the _error tip rather than thrown, so neither
                // the button handler nor the background start sees an exception.
                Logger.Exception(exception);
                _error.Value = "Error: " + exception.Message;
            }
        }

    }
}
