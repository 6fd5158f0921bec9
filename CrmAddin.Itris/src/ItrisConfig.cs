/*
 * Builds and drives the settings form for an Itris connection: credential text boxes, a button
 * that fetches choices from the Itris API, four selection boxes filled from that data, and a grid
 * of entity types. CreateControls runs in the constructor, before any settings exist. LoadConfig
 * then reads stored settings into the fields and, when all three credentials are filled in,
 * fetches the choices in the background. PopulateOptions copies the current credentials into the
 * shared settings object, builds a client from it, fills the lists, and shows any error in a tip
 * control. LoadConfig must run before SaveConfig or the button handler, because only it assigns
 * _currentSettings.
 */
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Itris
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using System.Threading.Tasks;
	using Api;
	using Newtonsoft.Json.Linq;
	using IXRIRIX.Common.Exceptions;

    public class ItrisConfig : CrmConfiguration
    {
	    public ItrisConfig(ItrisAddin addin) : base(addin)
	    {
		    CreateControls();
	    }

	    /// <summary>
	    /// Holds the controls in display order; CreateControls fills it and Controls returns it.
	    /// </summary>
	    private readonly List<BaseControl> _controls = new List<BaseControl>();
	    private TextBox _subdomain;
	    private TextBox _apiUsername;
	    private TextBox _apiPassword;
	    private OptionList _outboundCallCategory;
	    private OptionList _inboundCallCategory;
	    private OptionList _newPhoneTypeId;
	    private OptionList _newEmailTypeId;
	    private Button _populateOptions;
	    private Tip _populateError;
	    private OptionList _enabledEntityNames;
	    /// <summary>
	    /// Shared by every method; it stays null until LoadConfig assigns it.
	    /// </summary>
	    private ItrisSettings _currentSettings;

	    /// <summary>
	    /// Each call returns a new array copy of the list.
	    /// </summary>
	    public override BaseControl[] Controls => _controls.ToArray();

	    public override Task SaveConfig(IKeyValueStorage storage)
	    {
		    _currentSettings.Subdomain = _subdomain.Value;
		    _currentSettings.Username = _apiUsername.Value;
		    _currentSettings.Password = _apiPassword.Value;
		    // The option lists hold object values, so each is cast to string; enabled names use
		    // "as", which turns any non-string value into a null entry.
		    _currentSettings.OutboundCallCategory = (string) _outboundCallCategory.Value;
		    _currentSettings.InboundCallCategory = (string) _inboundCallCategory.Value;
		    _currentSettings.NewPhoneTypeId = (string) _newPhoneTypeId.Value;
		    _currentSettings.NewEmailTypeId = (string) _newEmailTypeId.Value;
		    _currentSettings.EnabledRecordTypeNames = _enabledEntityNames.SelectedValues.Select(v => v as string).ToArray();

		    return _currentSettings.SaveTo(storage);
	    }

	    public override async Task LoadConfig(IKeyValueStorage storage)
	    {
		    // A null storage gives default settings instead of a load.
		    if (storage == null) _currentSettings = new ItrisSettings();
		    else _currentSettings = await ItrisSettings.LoadAsync(storage).ConfigureAwait(false);

		    _subdomain.Value = _currentSettings.Subdomain;
		    _apiUsername.Value = _currentSettings.Username;
		    _apiPassword.Value = _currentSettings.Password;

		    // All three credentials must be non-empty; otherwise the tip reads "Not configured"
		    // and the four lists stay empty.
		    if (!string.IsNullOrEmpty(_subdomain.Value) && !string.IsNullOrEmpty(_apiUsername.Value) && !string.IsNullOrEmpty(_apiPassword.Value))
		    {
			    // This task is not awaited, so LoadConfig returns before the choices arrive; the
			    // lists are disabled until the fetch ends.
			    Task.Run(async () =>
			    {
				    // The completion source is passed as the sender, which is how PopulateOptions
				    // reports success back here. RunContinuationsAsynchronously keeps the code
				    // after the await off the thread that calls SetResult.
				    var tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
				    
				    _outboundCallCategory.Enabled = false;
				    _inboundCallCategory.Enabled = false;
				    _newPhoneTypeId.Enabled = false;
				    _newEmailTypeId.Enabled = false;
				    PopulateOptions(tcs, EventArgs.Empty);

				    var success = await tcs.Task.ConfigureAwait(true);

				    _outboundCallCategory.Enabled = true;
				    _inboundCallCategory.Enabled = true;
				    _newPhoneTypeId.Enabled = true;
				    _newEmailTypeId.Enabled = true;

				    // Stored selections are reapplied only after a successful fetch, and null ids
				    // become empty strings.
				    if (success)
				    {
					    _outboundCallCategory.Value = _currentSettings.OutboundCallCategory ?? "";
					    _inboundCallCategory.Value = _currentSettings.InboundCallCategory ?? "";
					    _newPhoneTypeId.Value = _currentSettings.NewPhoneTypeId ?? "";
					    _newEmailTypeId.Value = _currentSettings.NewEmailTypeId ?? "";
				    }
			    });
		    }
		    else _populateError.Value = "Not configured";

		    // With no saved list, every supported record type is enabled.
		    _enabledEntityNames.SelectedValues = _currentSettings.EnabledRecordTypeNames ?? ItrisAddin.SupportedRecordTypeNames;
	    }

	    /// <summary>
	    /// Has the event handler signature so the button can call it. A button click passes the
	    /// button as sender, so tcs is null and no result is signalled.
	    /// </summary>
	    private async void PopulateOptions(object sender, EventArgs e)
	    {
		    var tcs = sender as TaskCompletionSource<bool>;

		    try
		    {
			    _populateError.Value = "";

			    // The unsaved text box values are written into the shared settings before the
			    // client is built, so the fetch uses what is on screen.
			    _currentSettings.Subdomain = _subdomain.Value;
			    _currentSettings.Username = _apiUsername.Value;
			    _currentSettings.Password = _apiPassword.Value;

			    var client = (Addin as ItrisAddin).CreateClient(_currentSettings);

			    // Categories load first, so an exception there skips the communication types.
			    await PopulateCallCategories(client).ConfigureAwait(true);

			    await PopulateNewCommunicationTypes(client).ConfigureAwait(true);

			    tcs?.SetResult(true);
		    }
		    catch (HttpResponseException x)
		    {
			    try
			    {
				    // Tries to show the "message" field of a JSON error body; if the body cannot
				    // be parsed, the generic text is shown instead.
				    var response = JObject.Parse(x.Content);

				    var message = (string) response["message"];

				    _populateError.Value = message;
			    }
			    catch
			    {
				    Logger.Exception(x);
				    _populateError.Value = $"An error occurred while populating the options. {x.Message}";
			    }

			    tcs?.SetResult(false);
		    }
		    catch (Exception x)
		    {
			    Logger.Exception(x);
			    _populateError.Value = $"An error occurred while populating the options. {x.Message}";
			    tcs?.SetResult(false);
		    }
	    }

	    private async Task PopulateCallCategories(ItrisRestClient client)
	    {
		    JArray response;
				    
		    // One response fills both the inbound and the outbound list.
		    response = await client.ListAryAsync("comment/categories").ConfigureAwait(true);
				    
		    _inboundCallCategory.Items.Clear();
		    foreach (var item in response)
		    {
			    // Each item uses the id as value and the name as text, and it is preselected when
			    // the id matches the stored category.
			    _inboundCallCategory.Items.Add(new OptionList.ListItem((string) item["id"], (string) item["name"], (string) item["id"] == _currentSettings.InboundCallCategory, _inboundCallCategory));
		    }

		    _outboundCallCategory.Items.Clear();
		    foreach (var item in response)
		    {
			    _outboundCallCategory.Items.Add(new OptionList.ListItem((string) item["id"], (string) item["name"], (string) item["id"] == _currentSettings.OutboundCallCategory, _outboundCallCategory));
		    }
	    }

	    private async Task PopulateNewCommunicationTypes(ItrisRestClient client)
	    {
		    var results = await client.ListAryAsync("applicant/communication/method/types").ConfigureAwait(true);
		    // The JSONPath filter keeps entries whose communicationMethod equals 2 for the phone
		    // list; the filter below keeps value 1 for the email list.
		    var phoneTypes = results.SelectTokens("$[?(@.['communicationMethod'] == 2)]");
		    
		    _newPhoneTypeId.Items.Clear();

		    foreach (var type in phoneTypes)
		    {
			    _newPhoneTypeId.Items.Add(new OptionList.ListItem((string) type["id"], (string) type["name"], (string) type["id"] == _currentSettings.NewPhoneTypeId, _newPhoneTypeId));
		    }
		    
		    var emailTypes = results.SelectTokens("$[?(@.['communicationMethod'] == 1)]");
		    
		    _newEmailTypeId.Items.Clear();

		    foreach (var type in emailTypes)
		    {
			    _newEmailTypeId.Items.Add(new OptionList.ListItem((string) type["id"], (string) type["name"], (string) type["id"] == _currentSettings.NewEmailTypeId, _newEmailTypeId));
		    }
	    }

	    private void CreateControls()
	    {
		    var addin = (ItrisAddin)Addin;

		    // _currentSettings is still null here, so the ?? defaults apply: empty strings, and
		    // all supported names for the grid.
		    _subdomain = new TextBox {Label = "Subdomain", Value = _currentSettings?.Subdomain ?? ""};
		    _apiUsername = new TextBox {Label = "API username", Value = _currentSettings?.Username ?? ""};
				_apiPassword = new TextBox {Label = "API password", Value = _currentSettings?.Password ?? "", IsPassword = true};

				_populateOptions = new Button {Label = "Populate options"};
				// Clicking the button refetches with whatever credentials are currently typed in.
				_populateOptions.Clicked += PopulateOptions;
		    _populateError = new Tip { Value = "" };
			      
		    var label1 = new Tip {Value = "Creating activities", IsSubHeading = true};
		    _inboundCallCategory = new OptionList(Enumerable.Empty<string>()) {Label = "Inbound call category", ListType = OptionList.OptionListType.SelectionBox};
		    _outboundCallCategory = new OptionList(Enumerable.Empty<string>()) {Label = "Outbound call category", ListType = OptionList.OptionListType.SelectionBox};

		    var label2 = new Tip {Value = "Creating contacts", IsSubHeading = true};
		    _newPhoneTypeId = new OptionList(Enumerable.Empty<string>()) {Label = "Phone type", ListType = OptionList.OptionListType.SelectionBox};
		    _newEmailTypeId = new OptionList(Enumerable.Empty<string>()) {Label = "Email type", ListType = OptionList.OptionListType.SelectionBox};

		    _enabledEntityNames = new OptionList(ItrisAddin.SupportedRecordTypeNames) {Label = "Entities", ListType = OptionList.OptionListType.Grid};
		    _enabledEntityNames.SelectedValues = _currentSettings?.EnabledRecordTypeNames ?? ItrisAddin.SupportedRecordTypeNames;

		    // Clearing first means a second call replaces the controls instead of duplicating
		    // them.
		    _controls.Clear();
		    _controls.AddRange(new BaseControl[]
		    {
			    _subdomain,
			    _apiUsername,
			    _apiPassword,
			    _populateOptions,
			    label1,
			    _inboundCallCategory,
			    _outboundCallCategory,
			    label2,
			    _newPhoneTypeId,
			    _newEmailTypeId,
			    _populateError,
			    _enabledEntityNames
		    });
	    }
    }
}
