/*
 * Builds the Bluetooth settings panel, made of an enabled check box and a device combo box. Load
 * attaches both to the window, then starts device discovery in the background and fills the combo
 * box when it finishes. LoadConfig and SaveConfig move values between the two controls and a
 * serialized Configuration, and CreateContent groups both elements under one translated section.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MyWebWindow;
using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.X.Addin;
using IXRIRIX.Common.X.ConfigContent;
using IXRIRIX.Common.X.Extensions;
using ComboBoxItem = IXRIRIX.Common.X.ConfigContent.ComboBoxItem;

namespace Addin.Bluetooth.X
{
    internal class XConfigControl : XBaseAddinConfigControl
    {
        private readonly BaseBluetoothAddin _addin;
        private readonly ContentElementWrapper _enabledCheckBox;
        private readonly ContentElementWrapper _devicesComboBox;

        public XConfigControl(BaseBluetoothAddin addin)
        {
            _addin = addin;
            _enabledCheckBox = ContentElement.CreateWithNewId("CheckBox").WithTitle("Enabled", true).CreateWrapper();
            _devicesComboBox = ContentElement.CreateWithNewId("ComboBox")
                .WithTitle("Device name", true)
                .WithWidth("md")
                .CreateWrapper();
        }

        public override void Load(WebWindow parent)
        {
            base.Load(parent);
            _enabledCheckBox.Parent = parent;
            _devicesComboBox.Parent = parent;
            DiscoverDevices();
        }

        private void DiscoverDevices()
        {
            // The combo box is re-enabled only after discovery succeeds; both error branches
            // return first, so it stays disabled on any fault.
            _devicesComboBox.UpdateEnabled(false);
            // Discovery runs on a pool thread so Load does not block; the continuation uses the
            // synchronization context captured here, so the control updates run on the calling
            // thread.
            Task.Run(() => _addin.Engine.DiscoverDevices())
                .ContinueWith(c =>
                {
                    if (c.IsFaulted)
                    {
                        // A PlatformNotSupportedException anywhere in the aggregate gets a short
                        // error message instead of a full exception log.
                        if (c.Exception.FindException<PlatformNotSupportedException>() != null)
                        {
                            Logger.Error("No bluetooth installed or turned off");
                            return;
                        }

                        Logger.Exception(c.Exception);
                        return;
                    }

                    // The same device name string is passed as both arguments of each item.
                    _devicesComboBox.UpdateComboboxItems(c.Result.Select(s => new ComboBoxItem(s, s)).ToArray());

                    _devicesComboBox.UpdateEnabled(true);
                }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        public override void LoadConfig(string config)
        {
            // A null or empty string, or a Load that returns null, falls back to a default
            // Configuration.
            var c = (string.IsNullOrEmpty(config) ? null : Configuration.Load(config)) ?? new Configuration();
            _enabledCheckBox.UpdateValue(c.Enabled);
            _devicesComboBox.UpdateValue(c.DeviceName);
        }

        public override string SaveConfig()
        {
            return new Configuration
            {
                Enabled = _enabledCheckBox.BoolValue,
                DeviceName = _devicesComboBox.StringValue,
            }.Save();
        }

        public override Content[] CreateContent()
        {
            return new[]
            {
                new Content("Bluetooth".Translate(), new[]
                {
                    _enabledCheckBox.Element,
                    _devicesComboBox.Element
                })
            };
        }
    }
}
