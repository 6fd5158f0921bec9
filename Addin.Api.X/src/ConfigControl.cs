/*
 * Builds the settings panel for a local HTTP(S) listener: an enabled checkbox, a button that
 * toggles SSL on the port of the first https URL, and a grid of registered applications.
 * LoadConfig parses the configuration, derives the SSL port and fills the grid from stored
 * preferences. SaveConfig writes the grid back to preferences before serializing the
 * configuration. The button's Tag holds the SSL state last read by CheckSslEnabled, and a click
 * inverts it. Preference-change events from the addin refresh the grid, except while this control
 * is saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.X.Addin;
using IXRIRIX.Common.X.ConfigContent;
using IXRIRIX.Common.X.Extensions;
using MyWebWindow;
using XContentElementWrapper = IXRIRIX.Common.X.ConfigContent.ContentElementWrapper;
using ContentElement = IXRIRIX.Common.X.ConfigContent.ContentElement;

namespace Addin.Api.X
{
    internal class ConfigControl : XBaseAddinConfigControl
    {
        private readonly BaseApiAddin _apiAddin;
        private readonly XContentElementWrapper _enabledCheckBox;
        private readonly XContentElementWrapper _secureSocketsButton;
        private readonly XContentElementWrapper _regAppGrid;

        /// <summary>
        /// _urls is kept as loaded so SaveConfig can write it back unchanged; _sslPort stays null
        /// when no parsable https URL exists.
        /// </summary>
        private string[] _urls;
        private int? _sslPort;
        
        private const string DisableString = "Disable";
        private const string EnableString = "Enable";
        
        public ConfigControl(BaseApiAddin apiAddin)
        {
            _apiAddin = apiAddin;

            _enabledCheckBox = ContentElement.CreateWithNewId("CheckBox")
                .WithTitle("Enabled")
                .CreateWrapper();
            _secureSocketsButton = ContentElement.CreateWithNewId("Button")
                .WithTitle("Secure sockets")
                .WithText(EnableString)
                .WithWidth("sm")
                .CreateWrapper();
            _secureSocketsButton.ButtonClick += (sender, args) =>
            {
                // Without a port there is nothing to toggle.
                if (!_sslPort.HasValue)
                {
                    return; 
                }

                var isEnabled = (bool) _secureSocketsButton.Tag;
                // The button stays disabled until the background call ends; on success the real
                // state is re-read rather than assumed from the request.
                _secureSocketsButton.UpdateEnabled(false);
                // The continuation runs on the captured synchronization context, so the button and
                // error dialog are updated from the UI thread.
                Task.Run(() => _apiAddin.EnableSsl(_sslPort.Value, !isEnabled)).ContinueWith(c =>
                {
                    if (c.IsFaulted)
                    {
                        Platform.Current.ShowException(c.Exception, "Error");
                    }
                    else
                    {
                        CheckSslEnabled();
                    }
                    
                    _secureSocketsButton.UpdateEnabled(true);
                }, TaskScheduler.FromCurrentSynchronizationContext());
            };
            _regAppGrid = ContentElement.CreateWithNewId("Grid")
                .WithWidth("full")
                .WithGridHeaders(true)
                .WithGridHeight(3)
                .WithGridRows(Array.Empty<GridRow>())
                .WithGridCols(new[]
                {
                    new GridColumn("enabled") { Type = "checkbox", Title = "" },
                    new GridColumn("name") { Title = "Name".Translate() }
                })
                .CreateWrapper();

            // Removed in Destroy, and detached for the duration of SaveAddinPreferences.
            _apiAddin.AddinPreferencesChanged += ApiAddinOnAddinPreferencesChanged;
        }

        public override void Destroy()
        {
            _apiAddin.AddinPreferencesChanged -= ApiAddinOnAddinPreferencesChanged;
        }

        private void ApiAddinOnAddinPreferencesChanged(object sender, EventArgs e)
        {
            UiContext.Execute(ReloadAddinPreferences);
        }

        private void ReloadAddinPreferences()
        {
            var preferences = Preferences.Load();
            // Each stored application becomes a row whose id is its Id string; a null Applications
            // map yields an empty grid.
            _regAppGrid.UpdateGridRows(preferences.Applications?.Values.Select(s => GridRow.WithId(s.Id.ToString())
                .With("enabled", s.Enabled)
                .With("name", s.Name)).ToArray() ?? Array.Empty<GridRow>());
        }

        public override void LoadConfig(string config)
        {
            var configuration = Configuration.Load(config);
            _urls = configuration.Urls;
            _sslPort = null;

            var httpsUrl = _urls.FirstOrDefault(f => f.StartsWith("https://"));
            if (httpsUrl != null && Uri.TryCreate(httpsUrl, UriKind.Absolute, out var uri))
            {
                _sslPort = uri.Port;
            }

            _secureSocketsButton.UpdateEnabled(_sslPort != null);
            _enabledCheckBox.UpdateValue(configuration.Enabled);

            ReloadAddinPreferences();
        }

        private void SaveAddinPreferences()
        {
            try
            {
                // Detached so that preferences.Save does not trigger a reload of the grid
                // mid-save; the finally block reattaches it even if saving throws.
                _apiAddin.AddinPreferencesChanged -= ApiAddinOnAddinPreferencesChanged;

                // Maps row id to its checkbox value; duplicate row ids would make ToDictionary
                // throw.
                var gridValues = _regAppGrid.RetrieveGridRows()
                    .ToDictionary(d => d.Id, d => (bool) d["enabled"]);

                var preferences = Preferences.Load();

                // Copied to an array because entries are removed from Applications inside the
                // loop.
                var addinApplications = preferences.Applications?.Values.ToArray();
                if (addinApplications != null)
                foreach (var addinApplication in addinApplications)
                {
                    // Checked applications are set enabled; unchecked ones, or ones missing from
                    // the grid, are deleted from preferences rather than just disabled.
                    if (gridValues.TryGetValue(addinApplication.Id.ToString(), out var enabled) && enabled)
                    {
                        addinApplication.Enabled = true;
                    }
                    else
                    {
                        preferences.Applications.Remove(addinApplication.Id);
                    }
                }

                preferences.Save();
            }
            finally
            {
                _apiAddin.AddinPreferencesChanged += ApiAddinOnAddinPreferencesChanged;
            }
        }

        public override string SaveConfig()
        {
            // Preferences are written first, then the configuration string is built from the
            // checkbox and the URLs captured at load.
            SaveAddinPreferences();
            return new Configuration
            {
                Enabled = _enabledCheckBox.RetrieveValue<bool>(false),
                Urls = _urls
            }.Save();
        }
        
        public override void Load(WebWindow parent)
        {
            base.Load(parent);
            
            // Each wrapper is attached to the hosting window before CheckSslEnabled updates the
            // button.
            _enabledCheckBox.Parent = parent;
            _secureSocketsButton.Parent = parent;
            _regAppGrid.Parent = parent;
            
            CheckSslEnabled();
        }

        private void CheckSslEnabled()
        {
            // Disabled while the check runs; the continuation re-enables it whatever the outcome.
            _secureSocketsButton.UpdateEnabled(false);
            
            Task.Run(async () =>
            {
                if (_sslPort == null)
                {
                    return false;
                }

                return await _apiAddin.CheckSslEnabled(_sslPort.Value);
            }).ContinueWith(c =>
            {
                if (c.Exception != null)
                {
                    Platform.Current.ShowException(c.Exception, "Error");
                }
            
                _secureSocketsButton.UpdateEnabled(true);
                // A failed check counts as enabled, so the button then offers Disable; IsFaulted
                // short-circuits before Result is read. With no SSL port the result is false and
                // it offers Enable.
                var isEnabled = c.IsFaulted || c.Result;
                _secureSocketsButton.Tag = isEnabled;
                _secureSocketsButton.UpdateText(isEnabled ? DisableString : EnableString, true);
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Two sections: the listener settings (checkbox and SSL button) and the registered
        /// applications grid.
        /// </summary>
        public override Content[] CreateContent()
        {
            return new[]
            {
                new Content(
                    "Local HTTP(s) listener".Translate(),
                    new[] { _enabledCheckBox.Element, _secureSocketsButton.Element }),
                new Content("Registered applications".Translate(), new[] { _regAppGrid.Element }),
            };
        }
    }
}
