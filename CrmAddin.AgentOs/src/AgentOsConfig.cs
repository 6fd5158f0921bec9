/*
 * Builds the add-in's settings form: fields for URL, key and company, a branch list filled from
 * the API, an error tip, a contacts checkbox and a record-type list. LoadConfig reads settings
 * into the controls, or uses defaults without storage, and starts a background branch fetch when
 * there is a key and an absolute URL. SaveConfig copies the control values back into that same
 * settings object and saves it, so LoadConfig must run first. The List branches button and
 * LoadConfig share one fetch method, which puts failure messages in the tip.
 */
using CrmAddin.AgentOs.Api;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Storage;

namespace CrmAddin.AgentOs
{
    public class AgentOsConfig : CrmConfiguration
    {
        /// <summary>
        /// The order in which controls are added here is the order the host gets them in.
        /// </summary>
        private readonly List<BaseControl> _controls = new List<BaseControl>();

        private TextBox _apiUrl;
        private TextBox _apiKey;
        private TextBox _company;
        private Button _listBranches;
        private OptionList _branches;
        private Tip _error;
        private OptionButton _includePersonContacts;
        private OptionList _enabledEntityNames;

        /// <summary>
        /// Null until LoadConfig assigns it.
        /// </summary>
        private AgentOsSettings _currentSettings;

        public AgentOsConfig(AgentOsAddin addin) : base(addin)
        {
            CreateControls();
        }

        public override BaseControl[] Controls => _controls.ToArray();

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            _currentSettings.ApiKey = _apiKey.Value;
            _currentSettings.ApiUrl = _apiUrl.Value;
            _currentSettings.CompanyShortName = _company.Value;
            // Only the OIDs of the selected branches are stored; the fetch later re-selects list
            // items whose OID is among them.
            _currentSettings.Branches = _branches.SelectedValues.Select((v) => (v as Branch).OID).ToArray();
            _currentSettings.IncludePersonContacts = _includePersonContacts.Selected;
            _currentSettings.EnabledRecordTypeNames = _enabledEntityNames.SelectedValues.Select((v) => v as string).ToArray();
            return _currentSettings.SaveTo(storage);
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            _currentSettings = storage == null ? new AgentOsSettings() : await AgentOsSettings.LoadAsync(storage).ConfigureAwait(false);

            _apiKey.Value = _currentSettings.ApiKey;
            _apiUrl.Value = _currentSettings.ApiUrl;
            _company.Value = _currentSettings.CompanyShortName;
            _includePersonContacts.Selected = _currentSettings.IncludePersonContacts;
            // With no saved list, all supported record types start selected.
            _enabledEntityNames.SelectedValues = _currentSettings.EnabledRecordTypeNames ?? AgentOsAddin.SupportedRecordTypeNames;
            // Fire-and-forget; the fetch method catches its own exceptions.
            if (!string.IsNullOrEmpty(_apiKey.Value) && Uri.IsWellFormedUriString(_apiUrl.Value, UriKind.Absolute))
                _ = Task.Run(async () =>
                {
                    await TryListBranchesAsync();
                });
        }

        private async Task TryListBranchesAsync()
        {
            try
            {
                // Disabled while the request runs, so repeated clicks can't start overlapping
                // fetches.
                _listBranches.Enabled = false;
                var client = (Addin as AgentOsAddin).CreateApiClient(_apiUrl.Value, _apiKey.Value, _company.Value);
                // ConfigureAwait(true) makes the code after the await, which updates the controls,
                // resume on the captured context.
                var result = await client.GetBranchesAsync(0, 1000).ConfigureAwait(true);
                // Old items are cleared only after a response arrives; when the request throws,
                // the previous list stays.
                _branches.Items.Clear();
                if (result?.Data == null)
                    _error.Value = "No branches returned. Check company short name is correct.";
                else
                {
                    // Each JSON item becomes a Branch, and the list is sorted by name; a branch
                    // starts selected when its OID is in the saved branches.
                    foreach (var branch in (result.Data.Select((b) => b.ToObject<Branch>()).OrderBy((b) => b.Name) ?? Enumerable.Empty<Branch>()))
                        _branches.Items.Add(new OptionList.ListItem(branch, branch.Name, _currentSettings?.Branches?.Contains(branch.OID) == true, _branches));
                    // When no saved branch matched, the first branch is selected so at least one
                    // is chosen.
                    if (_branches.SelectedIndices.Length == 0 && _branches.Items.Count > 0)
                        _branches.Items[0].Selected = true;
                }
            }
            catch (HttpResponseException ex)
            {
                Logger.Exception(ex);
                if (ex.ResponseHeaders.TryGetValues("Content-Type", out var values))
                {
                    // Appending ";" lets both "text/plain" and "text/plain; charset=utf-8" match,
                    // while a type such as "text/plainx" does not; the server's plain-text body is
                    // then shown to the user.
                    if (values.Any((t) => (t + ";").StartsWith("text/plain;", StringComparison.OrdinalIgnoreCase)))
                    {
                        _error.Value = ex.Content;
                        return;
                    }
                }

                // For other status codes without a plain-text body, the error is only logged and
                // the tip is left unchanged.
                if (ex.StatusCode == HttpStatusCode.NotFound)
                    _error.Value = "Failed to get branches. Check your settings and retry.";
            }
            catch (UserFriendlyException ex)
            {
                Logger.Exception(ex);
                _error.Value = ex.Message;
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                _error.Value = "Failed to get branches. Check your settings and retry.";
            }
            finally
            {
                // The button is re-enabled only if a company name is present, the same rule the
                // company field's change handler applies.
                _listBranches.Enabled = !string.IsNullOrEmpty(_company.Value);
            }
        }

        private void CreateControls()
        {
            _apiUrl = new TextBox()
            {
                Label = "API URL",
            };

            _apiKey = new TextBox()
            {
                Label = "API key",
                IsPassword = true
            };

            _company = new TextBox()
            {
                Label = "Company short name"
            };
            // Keeps the button's enabled state in step with the company name as the user types.
            _company.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(_company.Value))
                    _listBranches.Enabled = !string.IsNullOrEmpty(_company.Value);
            };

            _branches = new OptionList(Enumerable.Empty<Branch>())
            {
                Label = "Branches",
                ListType = OptionList.OptionListType.Grid
            };

            _listBranches = new Button()
            {
                Label = "List branches"
            };
            _listBranches.Clicked += async (sender, e) => await TryListBranchesAsync().ConfigureAwait(true);

            _error = new Tip();

            _includePersonContacts = new OptionButton()
            {
                Label = "Include contacts",
                Type = OptionButton.OptionButtonType.CheckBox,
            };

            _enabledEntityNames = new OptionList(AgentOsAddin.SupportedRecordTypeNames)
            {
                Label = "Entities",
                ListType = OptionList.OptionListType.Grid,
            };
            // CreateControls runs from the constructor, before LoadConfig, so _currentSettings is
            // still null and all supported types start selected.
            _enabledEntityNames.SelectedValues = _currentSettings?.EnabledRecordTypeNames ?? AgentOsAddin.SupportedRecordTypeNames;

            _controls.Clear();
            _controls.AddRange(new BaseControl[] { _apiUrl, _apiKey, _company, _branches, _listBranches, _error, _includePersonContacts, _enabledEntityNames });
        }
    }
}
