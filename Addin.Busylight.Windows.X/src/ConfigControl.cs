/*
 * Shows a read-only "Busylight" settings page with one status label that is refreshed about once a
 * second from the add-in's attached state. Load attaches the label to the parent window and starts
 * a one-shot timer. Each tick runs on the UI context, picks the text, updates the label and then
 * restarts the timer. Config loading and saving do nothing, and Dispose releases the timer.
 */
using MyWebWindow;
using System;
using System.Timers;
using IXRIRIX.Common;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.X;
using IXRIRIX.Common.X.Addin;
using IXRIRIX.Common.X.ConfigContent;
using IXRIRIX.Common.X.Extensions;

namespace Addin.Busylight.Windows.X
{
    internal class ConfigControl : XBaseAddinConfigControl, IDisposable
    {
        private readonly BaseBusylightAddin _addin;
        private readonly ContentElementWrapper _statusLabel;
        private Timer _timer;

        public ConfigControl(BaseBusylightAddin addin)
        {
            _addin = addin;

            _statusLabel = ContentElement.CreateWithNewId("Label")
                .WithTitle("Status", true)
                .WithText("Unknown", true)
                .CreateWrapper();
        }

        public override void Load(WebWindow parent)
        {
            base.Load(parent);

            _statusLabel.Parent = parent;

            _timer = new Timer(1000);
            // With AutoReset off, the next tick is scheduled only after the UI update has run, so
            // slow updates cannot pile up ticks.
            _timer.AutoReset = false;
            _timer.Elapsed += (sender, args) =>
            {
                UiContext.Execute(() =>
                {
                    string text = null;
                    switch (_addin.AttachedState)
                    {
                        case AttachedState.Attached:
                            text = _addin.SimpleState;
                            break;
                        case AttachedState.Detached:
                            text = "Not connected";
                            break;
                        case AttachedState.Unknown:
                            // An unknown state reads "Disabled" when the environment flag turns
                            // the light off.
                            text = UcEnvironment.DisableBusyLight ? "Disabled" : "Unknown";
                            break;
                    }

                    try
                    {
                        // A state outside the three cases leaves text null, which keeps the
                        // previous label text while polling goes on.
                        if (text != null)
                        {
                            _statusLabel.UpdateText(text, true);
                        }

                        // The restart sits inside the try, so if the update throws, the empty
                        // catch swallows it and polling stops.
                        _timer.Start();
                    }
                    catch
                    {
                    }
                });
            };
            _timer.Start();
        }

        public override void LoadConfig(string config)
        {
        }

        public override string SaveConfig()
        {
            // Null, since this page has no settings to persist.
            return null;
        }

        public override Content[] CreateContent()
        {
            return new Content[]
            {
                new Content("Busylight", new ContentElement[] { _statusLabel.Element })
            };
        }

        public void Dispose()
        {
            _timer?.Dispose();
        }
    }
}
