/*
 * Presents one text box for the handler executable path, with a hint, and moves its value between
 * the box and the stored settings. LoadConfig must run before SaveConfig, since SaveConfig writes
 * into the settings object that LoadConfig creates.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.MicroHis
{

    public class MicroHisConfig : CrmConfiguration
	{
		readonly List<BaseControl> _controls = new List<BaseControl>();
		private TextBox _CallHandlerExePath;
		private Tip _exeTip;
		private MicroHisSettings _currentSettings;

		public MicroHisConfig(MicroHisAddin addin) : base(addin)
		{
		    CreateControls();
        }

		public override BaseControl[] Controls => _controls.ToArray();

		public override Task SaveConfig(IKeyValueStorage storage)
		{
		    // Only the path is copied; other fields, such as Version, keep the values read by
		    // LoadConfig.
		    _currentSettings.CallHandlerExePath = _CallHandlerExePath.Value;
		    return _currentSettings.SaveTo(storage);
		}

		public override async Task LoadConfig(IKeyValueStorage storage)
		{
		    if (storage == null)
		    {
		        _currentSettings = new MicroHisSettings();
            }
		    else
		    {
                _currentSettings = await MicroHisSettings
		            .LoadAsync(storage)
		            .ConfigureAwait(false);
            }

			_CallHandlerExePath.Value = _currentSettings.CallHandlerExePath; 
		}

		private void CreateControls()
		{
		    var addin = (MicroHisAddin) Addin;

		    // Settings are not yet loaded when the constructor calls this, so the box starts empty
		    // until LoadConfig fills it.
		    _CallHandlerExePath = new TextBox
		    {
		        Label = $"Call Handler Exe Path",
                Value = _currentSettings?.CallHandlerExePath ?? ""
            };
			_exeTip = new Tip
			{
				Value = "i.e. c:\\path\\to\\MHCallHandler.exe",
			};
			_controls.Clear();
            _controls.AddRange(new BaseControl[]
			{
				_CallHandlerExePath,
				_exeTip,
			});
		}
	}
}
