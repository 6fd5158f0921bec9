/*
 * Shows the Realworks settings as four controls: owner, system id, a password-style auth key and a
 * two-option direction grid. Values move between these controls and stored settings. LoadConfig
 * reads the settings into the controls and keeps the loaded object. SaveConfig writes the control
 * values back into that same object and stores it, so LoadConfig must run first.
 */
using System.Linq;

using System.Collections.Generic;

using System.Threading.Tasks;

using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Realworks
{
  public class RealworksConfig : CrmConfiguration
  {
    readonly List<BaseControl> _controls = new List<BaseControl>();

    TextBox _owner;

    TextBox _systemId;

    TextBox _authKey;

    OptionList _direction;

    /// <summary>
    /// Assigned only by LoadConfig; SaveConfig changes and saves this same instance, so fields
    /// without a control, such as the call types, keep their loaded values.
    /// </summary>
    RealworksSettings _currentSettings;

    public override BaseControl[] Controls => _controls.ToArray();

    public RealworksConfig(RealworksAddin addin)
      : base(addin)
    {
      CreateControls();
    }

    public override Task SaveConfig(IKeyValueStorage storage)
    {
      _currentSettings.AuthKey = _authKey.Value;
      _currentSettings.Owner = _owner.Value;
      _currentSettings.SystemId = _systemId.Value;
      // Replaces the whole direction list, so only the two external directions offered by the grid
      // can be saved.
      _currentSettings.EventSettings.CallDirections = _direction.SelectedValues.Cast<string>().ToArray();

      return _currentSettings.SaveTo(storage);
    }

    public override async Task LoadConfig(IKeyValueStorage storage)
    {
      _currentSettings = storage == null
        ? new RealworksSettings()
        : await RealworksSettings.LoadAsync<RealworksSettings>(storage)
          .ConfigureAwait(false);

      _authKey.Value = _currentSettings.AuthKey;
      _owner.Value = _currentSettings.Owner;
      _systemId.Value = _currentSettings.SystemId;

      // Used when no event settings or direction list were stored, so both external directions
      // start selected.
      var selectedCallDirections = _currentSettings.EventSettings?.CallDirections ?? new[] { "External inbound", "External outbound" };

      foreach(var item in _direction.Items)
      {
        item.Selected = selectedCallDirections.Contains(item.Value);
        // The loop overwrites Text on each match, so it shows the last selected label in list
        // order, e.g. External outbound when both are selected.
        if(item.Selected)
          _direction.Text = item.Label;
      }
    }

    private void CreateControls()
    {
      _owner = new TextBox()
      {
        Label = "Owner"
      };
      _systemId = new TextBox()
      {
        Label = "System id"
      };
      _authKey = new TextBox()
      {
        Label = "Auth key",
        IsPassword = true
      };
      _direction = new OptionList(
        new[] { "External inbound", "External outbound" })
      {
        Label = "Direction",
        ListType = OptionList.OptionListType.Grid
      };

      _controls.Clear();
      _controls.AddRange(
        new BaseControl[]
        {
          _owner,
          _systemId,
          _authKey,
          _direction
        });
    }
  }
}
