/*
 * Builds the add-in's settings form and moves values between its controls and SurefireSettings.
 * The constructor creates the controls before any settings are loaded, so they start blank with
 * every supported type selected. LoadConfig then fills them from storage. SaveConfig copies the
 * control values back and writes them. SaveConfig depends on LoadConfig having run first, since it
 * writes into the settings object that LoadConfig created.
 */
namespace CrmAddin.Surefire
{
	using Api;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading.Tasks;
	using IXRIRIX.Common.CrmAddin;
	using IXRIRIX.Common.Storage;

	public class SurefireConfig : CrmConfiguration
	{
		private readonly List<BaseControl> _controls = new List<BaseControl>();

		private TextBox _tenantId;
		private TextBox _ApiKey;
		private OptionList _enabledEntityNames;
		private OptionButton _TestMode;

		private SurefireSettings _currentSettings;

		public override BaseControl[] Controls => this._controls.ToArray();

		public SurefireConfig(SurefireAddin addin)
			: base(addin)
		{
			this.CreateControls();
		}

		public override Task SaveConfig(IKeyValueStorage storage)
		{
			// set the new values from controls
			this._currentSettings.TenantId = this._tenantId.Value;
			this._currentSettings.ApiKey = this._ApiKey.Value;
			// The as-cast turns any selected value that is not a string into a null entry.
			this._currentSettings.EnabledEntityTypeNames = this._enabledEntityNames.SelectedValues.Select(v => v as string).ToArray();
			this._currentSettings.TestMode = this._TestMode.Selected;
			// SaveTo throws on null storage, whereas LoadConfig accepts null and falls back to
			// defaults.
			return this._currentSettings.SaveTo(storage);
		}

		public override async Task LoadConfig(IKeyValueStorage storage)
		{
			// load the settings
			this._currentSettings = storage == null ? new SurefireSettings() : await SurefireSettings.LoadAsync(storage).ConfigureAwait(false);

			// display to controls
			this._tenantId.Value = this._currentSettings.TenantId ?? "";
			this._ApiKey.Value = this._currentSettings.ApiKey ?? "";
			this._TestMode.Selected = this._currentSettings.TestMode;
			// Stored settings without enabled names fall back to selecting every supported type.
			this._enabledEntityNames.SelectedValues = this._currentSettings.EnabledEntityTypeNames ?? SurefireAddin.SupportedEntityTypes.Select(et => et.PluralName).ToArray();
		}

		private void CreateControls()
		{
			var addin = (SurefireAddin)this.Addin;

			this._ApiKey = new TextBox()
			{
				Label = "Api Key",
				Value = this._currentSettings?.ApiKey ?? "",
			};

			this._tenantId = new TextBox()
			{
				Label = "Tenant Id",
				Value = this._currentSettings?.TenantId ?? "",
			};

			this._TestMode = new OptionButton()
			{
				Label = "Test Mode",
				Type = OptionButton.OptionButtonType.CheckBox
			};

			this._enabledEntityNames = new OptionList(SurefireAddin.SupportedEntityTypes.Select(et => et.PluralName))
			{
				Label = "Entities",
				ListType = OptionList.OptionListType.Grid,
			};
			this._enabledEntityNames.SelectedValues = this._currentSettings?.EnabledEntityTypeNames ?? SurefireAddin.SupportedEntityTypes.Select(et => et.PluralName).ToArray();

			this._controls.Clear();
			// Controls returns a fresh array copy of this list in this order: key, tenant, test
			// mode, entities.
			this._controls.AddRange(new BaseControl[] { this._ApiKey, this._tenantId, this._TestMode, this._enabledEntityNames });
		}
	}
}
