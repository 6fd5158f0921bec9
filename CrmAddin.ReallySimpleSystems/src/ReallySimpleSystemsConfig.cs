/*
 * This is the settings page for the Really Simple Systems add-in. It builds text boxes for domain
 * and token, a user combo box and an entity grid, fills them from stored settings and writes them
 * back on save. Loading starts a background task that makes sure the add-in has a client and fills
 * the user list, but only when both token and domain are set. Changing the token rebuilds the
 * client and reloads the users. LoadConfig must run before SaveConfig, because SaveConfig writes
 * into the settings object that LoadConfig creates.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using CrmAddin.ReallySimpleSystems.Api;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Storage;

namespace CrmAddin.ReallySimpleSystems
{
  /// <summary>Configuration for the Really Simple Systems add-in.</summary>
  public class ReallySimpleSystemsConfig : CrmConfiguration
  {
    # region Controls
    /// <summary>
    /// Holds the controls in display order; Controls hands out a copy of this list.
    /// </summary>
    private readonly List<BaseControl> _controls = new List<BaseControl>();

    private TextBox _Domain;
    private TextBox _Token;
    private OptionList _users;
    private OptionList _enabledEntityNames;
    #endregion

    private Api.ReallySimpleSystemsRestClient restClient;

    /// <summary>Creates the controls for this configuration.</summary>
    private void CreateControls()
    {
      ReallySimpleSystemsAddin? addin = (ReallySimpleSystemsAddin)Addin;

      _Domain = new TextBox { Label = "Domain", Value = _currentSettings?.Domain ?? "" };

      _Token = new TextBox { Label = "Token", Value = _currentSettings?.Token ?? "" };

      // The user list starts empty and disabled; RefreshUsersAsync fills it and enables it.
      _users = new OptionList(Enumerable.Empty<string>()) { Enabled = false, Label = "User for new accounts", ListType = OptionList.OptionListType.ComboBox };

      _enabledEntityNames = new OptionList(ReallySimpleSystemsAddin.SupportedEntityTypes.Select(et => et.PluralName))
      {
        Label = "Entities",
        ListType = OptionList.OptionListType.Grid
      };
      // CreateControls runs from the constructor, before LoadConfig has created settings, so every
      // supported entity, accounts and contacts, starts out selected.
      _enabledEntityNames.SelectedValues = _currentSettings?.EnabledEntityTypeNames ?? ReallySimpleSystemsAddin.SupportedEntityTypes.Select(et => et.PluralName).ToArray();

      // Bind controls
      _controls.Clear();
      
      _controls.AddRange(new BaseControl[] { _Token, _Domain, _users, _enabledEntityNames });

    }

    public ReallySimpleSystemsConfig(ReallySimpleSystemsAddin addin) : base(addin)
    {
      CreateControls();
    }

    /// <inheritdoc />
    public override BaseControl[] Controls => _controls.ToArray();

    /// <inheritdoc />
    public override Task SaveConfig(IKeyValueStorage storage)
    {
      _currentSettings.Domain = _Domain.Value;
      // If no user is selected, Convert.ToString turns the null into an empty string, the same
      // value LoadConfig treats as "no user".
      _currentSettings.UserId = Convert.ToString(_users.Value, CultureInfo.InvariantCulture);
      _currentSettings.Token = _Token.Value;
      // Any selected value that is not a string is stored as null.
      _currentSettings.EnabledEntityTypeNames = _enabledEntityNames.SelectedValues.Cast<object>().Select(v => v as string).ToArray();

      return _currentSettings.SaveTo(storage);
    }

    private ReallySimpleSystemsSettings _currentSettings;
    /// <inheritdoc />
    public override async Task LoadConfig(IKeyValueStorage storage)
    {
      // Without storage, default settings are used, just as the add-in does when it loads.
      _currentSettings = storage is null ? new ReallySimpleSystemsSettings() : await ReallySimpleSystemsSettings.LoadAsync(storage).ConfigureAwait(false);

      _Domain.Value = _currentSettings.Domain;
      _Token.Value = _currentSettings.Token;
      _enabledEntityNames.SelectedValues = _currentSettings.EnabledEntityTypeNames ?? ReallySimpleSystemsAddin.SupportedEntityTypes.Select(et => et.PluralName).ToArray();

      var addin = (ReallySimpleSystemsAddin)Addin;

#pragma warning disable 4014
      // This task is not awaited, so LoadConfig returns before the users arrive, and its
      // exceptions are only logged.
      Task.Run(async () =>
      {
        if (!string.IsNullOrEmpty(_currentSettings.Token) && !string.IsNullOrEmpty(_currentSettings.Domain))
          try
          {
            // A client that already exists is kept, so an add-in that has loaded goes on using its
            // own client.
            if (addin.Client is null)
              addin.CreateClient(_currentSettings);

            await RefreshUsersAsync().ConfigureAwait(true);

            // The stored user is selected only after the list has been filled, so the value can
            // match one of its items.
            if (_currentSettings.UserId != "")
              _users.Value = Convert.ToString(_currentSettings.UserId, CultureInfo.InvariantCulture);
          }
          catch (Exception ex)
          {
            Logger.Exception(ex);
          }
      });
#pragma warning restore 4014

      // A changed token rebuilds the add-in's client with the page's settings (the add-in may not be loaded yet) and
      // reloads the users.
      _Token.PropertyChanged += async (object sender, System.ComponentModel.PropertyChangedEventArgs e) =>
        {
          // The client's auth handler reads the token from this settings object on each request,
          // so the new token is stored before the client is rebuilt.
          _currentSettings.Token = _Token.Value;
          addin.CreateClient(_currentSettings);
          await RefreshUsersAsync().ConfigureAwait(true);
        };
    }

    JArray users;
    private async Task RefreshUsersAsync()
    {
      try
      {
        var addin = (ReallySimpleSystemsAddin)Addin;

        var cancellationTokenSource = new System.Threading.CancellationTokenSource();

        // The list stays disabled and empty while it reloads.
        _users.Enabled = false;
        _users.Items.Clear();

        users = await addin.Client.ListAsync("users", 1, 100, cancellationTokenSource.Token).ConfigureAwait(false); // atm just getting first 100
        foreach (var user in users)
        {
          // Each item's value is the user's record id and its label joins first and last name with
          // a space, e.g. "Ann" and "Lee" become "Ann Lee".
          _users.Items.Add(new OptionList.ListItem(value: (string)user["record"]["id"], label: (string)user["record"]["first"] + " " + (string)user["record"]["last"]));
        }

      }
      catch (Exception)
      {
        // Any failure, including a missing client, adds an entry whose value holds the failure
        // text and whose label is empty.
        _users.Items.Add(new OptionList.ListItem(value: "Failed to get users", label: ""));
      }
      finally
      {
        // The list is enabled again whether the load worked or failed.
        _users.Enabled = true;
      }

    }

  }
}
