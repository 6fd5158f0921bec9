/*
 * Builds and drives the HubSpot add-in's settings form: radio choices between API-key and
 * access-token authentication, a default owner for new records, two phone-search options and a
 * grid of object types to sync. LoadConfig reads HubspotSettings from storage, or uses defaults
 * when storage is null, into the controls. SaveConfig writes the control values back into that
 * same settings instance and persists it, so LoadConfig must run before SaveConfig or it
 * dereferences null. Entering a key or token of the expected shape triggers TryListOwners, which
 * pages through owners with a newly created API client, and the List objects button pages through
 * custom schemas and reconciles them with the grid. Failures in either path are logged and shown
 * in the tip control rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.Hubspot.Api;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Hubspot
{
    public class HubspotConfig : CrmConfiguration, IDisposable
    {
        /// <summary>
        /// Returns a fresh array on each call, so callers cannot change _controls; the order is the
        /// one set at the end of CreateControls.
        /// </summary>
        public override BaseControl[] Controls => _controls.ToArray();
        private readonly List<BaseControl> _controls = new List<BaseControl>();
        private OptionButton _useApiKey;
        private TextBox _apiKey;
        private OptionButton _useAccessToken;
        private TextBox _accessToken;
        private OptionList _owners;

        private OptionButton _useInefficientCompanyTelSearch;
        private OptionButton _searchCustomPhoneNumbers;
        private Button _listObjects;
        /// <summary>
        /// Separator for LooksLikeAccessToken, which splits a token into at most three parts.
        /// </summary>
        private static readonly char[] Hyphen = new char[] { '-' };
        private OptionList _objects;
        private Tip _error;

        /// <summary>
        /// Null until LoadConfig runs; SaveConfig changes this instance in place and saves it.
        /// </summary>
        private HubspotSettings _currentSettings;
        /// <summary>
        /// Source for the owner listing now running, cancelled and replaced whenever a new listing
        /// starts.
        /// </summary>
        private CancellationTokenSource _listOwners;
        /// <summary>
        /// The key and token of the last owner listing, compared by the PropertyChanged handlers so
        /// that the same value doesn't start another listing.
        /// </summary>
        private Guid _lastListOwnersKey;
        private string _lastListOwnersToken;
        private bool disposedValue;
        /// <summary>
        /// Created in the constructor and released in Dispose.
        /// </summary>
        private HttpClient _httpClient;

        public HubspotConfig(HubspotAddin addin) : base(addin)
        {
            CreateControls();

            _httpClient = HttpClientFactory.Default.CreateHttpClient(
                innerHandler => addin.CreateLoggingHttpHandler(innerHandler)
            );
        }

        public override Task SaveConfig(IKeyValueStorage storage)
        {
            // First throws if no item has this value, so it depends on the two built-in items
            // added in CreateControls; ListCustomObjects removes only custom-object items.
            _currentSettings.Companies = _objects.Items.First(li => "Companies".Equals(li.Value)).Selected;
            _currentSettings.Contacts = _objects.Items.First(li => "Contacts".Equals(li.Value)).Selected;

            var customObjects = new List<CustomObjectSettings>();
            // Each custom-object item's Selected flag is copied into its settings, and every
            // custom object, enabled or not, goes into the saved array.
            foreach (var li in _objects.Items)
            {
                if (li.Value is CustomObjectSettings settings)
                {
                    settings.Enabled = li.Selected;
                    customObjects.Add(settings);
                }
                else
                {
                    if ("Companies".Equals(li.Value))
                        _currentSettings.Companies = li.Selected;
                    else if ("Contacts".Equals(li.Value))
                        _currentSettings.Contacts = li.Selected;
                }
            }

            _currentSettings.CustomObjects = customObjects.ToArray();

            _currentSettings.ApiKey = _apiKey.Value;
            _currentSettings.AccessToken = _accessToken.Value;
            // An access token takes priority: when one is present the API key is blanked, so the
            // next LoadConfig hides the API-key controls and selects the token radio.
            if (!string.IsNullOrEmpty(_currentSettings.AccessToken)) _currentSettings.ApiKey = "";
            // With no owner selected, or a value that is not an Owner, OwnerId is saved as null.
            _currentSettings.OwnerId = (_owners.Value as Api.Types.Owner)?.Id;

            _currentSettings.UseInefficientCompanyTelSearch = _useInefficientCompanyTelSearch.Selected;
            _currentSettings.EnableCustomPhoneNumbers = _searchCustomPhoneNumbers.Selected;
            return _currentSettings.SaveTo(storage);
        }

        public override async Task LoadConfig(IKeyValueStorage storage)
        {
            // ConfigureAwait(true) resumes on the captured context, because the lines that follow
            // write to the controls.
            _currentSettings = storage == null
                ? new HubspotSettings()
                : await HubspotSettings.LoadAsync(storage).ConfigureAwait(true);

            // One chained assignment sets all four to whether a saved API key exists: with a key
            // both radios are shown and the key radio is selected; without one the key radio, key
            // box and token radio are all hidden, and the next line selects the token radio.
            _useAccessToken.Visible = _useApiKey.Visible = _useApiKey.Selected = _apiKey.Visible = !string.IsNullOrEmpty(_currentSettings?.ApiKey);
            _useAccessToken.Selected = !_useApiKey.Selected;
            _apiKey.Value = _currentSettings?.ApiKey ?? "";
            _accessToken.Value = _currentSettings?.AccessToken ?? "";

            // Only the two built-in items are restored here, and a missing flag counts as
            // selected; custom objects are appended further down.
            foreach (var li in _objects.Items)
            {
                if ("Contacts".Equals(li.Value))
                    li.Selected = _currentSettings?.Contacts ?? true;
                else if ("Companies".Equals(li.Value))
                    li.Selected = _currentSettings?.Companies ?? true;
            }
            // The owner list is usually still empty at load time, so this marks a match only if
            // owners were listed earlier; matching is by Id.
            foreach (var li in _owners.Items ?? Enumerable.Empty<OptionList.ListItem>())
                li.Selected = (li.Value as Api.Types.Owner)?.Id == _currentSettings?.OwnerId;

            // Missing values fall back to exhaustive company search on and custom phone properties
            // off.
            _useInefficientCompanyTelSearch.Selected = _currentSettings?.UseInefficientCompanyTelSearch ?? true;
            _searchCustomPhoneNumbers.Selected = _currentSettings?.EnableCustomPhoneNumbers ?? false;
            foreach (var customObject in (_currentSettings.CustomObjects ?? Array.Empty<CustomObjectSettings>()))
            {
                _objects.Items.Add(new OptionList.ListItem(customObject, customObject.PluralLabel, customObject.Enabled, _objects));
            }
        }

        /// <summary>
        /// Cancels any earlier listing, clears and disables the owner list, then fills it page by
        /// page, marking the owner whose Id matches the saved OwnerId. The finally block re-enables
        /// the list whatever the outcome.
        /// </summary>
        private async Task TryListOwners()
        {
            try
            {
                if (_listOwners != null)
                {
                    _listOwners.Cancel();
                    _listOwners.Dispose();
                    _listOwners = null;
                }

                _owners.Items.Clear();
                _owners.Enabled = false;
                _listOwners = new CancellationTokenSource();

                // The key is recorded only when it parses as a Guid, while the token is always
                // recorded.
                if (Guid.TryParse(_apiKey.Value, out var key)) _lastListOwnersKey = key;
                _lastListOwnersToken = _accessToken.Value;

                // Only the credential whose radio is selected is passed; the other is null.
                using (var api = Api.HubspotApiClient.CreateApiClient(
                    ((CrmAddinBase)Addin).CreateLoggingHttpHandler,
                    _useApiKey.Selected ? _apiKey.Value : null,
                    _useAccessToken.Selected ? _accessToken.Value : null
                ))
                {
                    try
                    {
                        string paging = "";
                        do
                        {
                            // Pages hold up to 100 owners; the empty cursor requests the first
                            // page and each reply's After cursor requests the next.
                            var response = await api.ListOwnersAsync(100, paging, _listOwners.Token).ConfigureAwait(true);
                            foreach (var owner in response.Results)
                            {
                                // string.Join turns a null name part into an empty string, so an
                                // owner with only a first name shows as that name followed by a
                                // space.
                                _owners.Items.Add(new OptionList.ListItem(owner, string.Join(" ", owner.FirstName, owner.LastName), owner.Id == _currentSettings?.OwnerId, _owners));
                            }
                            paging = response.Paging?.Next?.After;
                        } while (!_listOwners.IsCancellationRequested && !string.IsNullOrEmpty(paging));
                        _error.Value = "";
                    }
                    catch (UserFriendlyException ufex)
                    {
                        Logger.Exception(ufex);
                        _error.Value = $"Could not get owners. {ufex.Message}";
                    }
                }
                // A null Value means no listed owner matched the saved OwnerId, so the first owner
                // becomes the default.
                if (_owners.Value == null && _owners.Items.Count > 0)
                {
                    _owners.SelectedIndices = new[] { 0 };
                }
                _listOwners.Dispose();
                _listOwners = null;
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                _error.Value = "Could not get owners.";
            }
            finally
            {
                _owners.Enabled = true;
            }
        }

        /// <summary>
        /// Splits on at most the first two hyphens, and the third part must be a Guid in "D" form.
        /// For example, "x-y-" followed by a hyphenated Guid gives ["x", "y", guid] and returns
        /// true, while a bare Guid yields five parts but its third is not a Guid, so it returns
        /// false.
        /// </summary>
        private static bool LooksLikeAccessToken(string value)
        {
            try
            {
                if (string.IsNullOrEmpty(value)) return false;
                var segments = value.Split(Hyphen, 3);
                return segments.Length >= 3
                    && Guid.TryParseExact(segments[2], "D", out _);
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                return false;
            }
        }

        private void CreateControls()
        {
            _owners = new OptionList(Enumerable.Empty<Api.Types.Owner>())
            {
                Label = "Owner of new records",
                ListType = OptionList.OptionListType.ComboBox
            };
            _apiKey = new TextBox()
            {
                Label = "API key",
                IsPassword = true,
                Enabled = false
            };
            // Relists owners only when the typed value parses as a Guid and differs from the key
            // used last time, whichever radio is selected.
            _apiKey.PropertyChanged += async (object sender, PropertyChangedEventArgs e) =>
            {
                if (e.PropertyName == nameof(TextBox.Value)
                    && Guid.TryParse(_apiKey.Value, out var key)
                    && key != _lastListOwnersKey
                )
                {
                    await TryListOwners().ConfigureAwait(true);
                }
            };
            _useApiKey = new OptionButton()
            {
                Label = "Use API Key authentication (deprecated)",
                Type = OptionButton.OptionButtonType.Radio,
                Selected = false,
                SubordinateControls = new[] { _apiKey },
            };
            _accessToken = new TextBox()
            {
                Label = "Access Token",
                IsPassword = true
            };
            _accessToken.PropertyChanged += async (object sender, PropertyChangedEventArgs e) =>
            {
                // A token must pass LooksLikeAccessToken and differ from the last one listed; the
                // List objects button is enabled only while the token radio is selected.
                if (e.PropertyName == nameof(TextBox.Value)
                    && LooksLikeAccessToken(_accessToken.Value)
                    && _accessToken.Value != _lastListOwnersToken
                )
                {
                    _listObjects.Enabled = _useAccessToken.Selected;
                    await TryListOwners().ConfigureAwait(true);
                }
            };
            _useAccessToken = new OptionButton()
            {
                Label = "Use Private App authentication",
                Type = OptionButton.OptionButtonType.Radio,
                Selected = true,
                SubordinateControls = new[] { _accessToken }
            };
            // _currentSettings is still null when this runs from the constructor, so these start
            // at their fallbacks, true here and false below, until LoadConfig overwrites them.
            _useInefficientCompanyTelSearch = new OptionButton()
            {
                Label = "Use exhaustive company search (slow)",
                Type = OptionButton.OptionButtonType.CheckBox,
                Selected = _currentSettings?.UseInefficientCompanyTelSearch ?? true
            };
            _searchCustomPhoneNumbers = new OptionButton()
            {
                Label = "Enable custom phone number properties",
                Type = OptionButton.OptionButtonType.CheckBox,
                Selected = _currentSettings?.EnableCustomPhoneNumbers ?? false
            };
            _listObjects = new Button()
            {
                Label = "List objects",
                Enabled = false
            };
            _listObjects.Clicked += ListCustomObjects;
            // The built-in items carry plain strings as values, which SaveConfig and LoadConfig
            // match by text; custom objects carry CustomObjectSettings instead.
            _objects = new OptionList(objects: new[] { "Contacts", "Companies" })
            {
                Label = "Objects",
                ListType = OptionList.OptionListType.Grid,
            };
            foreach (var li in _objects.Items) { li.Selected = true; }
            _error = new Tip();

            _controls.Clear();
            // This order is the order the form exposes through Controls.
            _controls.AddRange(new BaseControl[]
            {
                _useApiKey,
                _apiKey,
                _useAccessToken,
                _accessToken,
                 _owners,
                _useInefficientCompanyTelSearch,
                _searchCustomPhoneNumbers,
                _listObjects,
                _objects,
                _error
            });
        }

        /// <summary>
        /// Reconciles the grid with HubSpot's schemas. Ids of custom items already in the grid are
        /// collected first; each id returned by HubSpot is struck from that list, and the ids still
        /// left are removed at the end. For example, with A and B in the grid and A and C returned,
        /// A is relabelled, C is added as enabled and B is removed. As an async void handler it
        /// catches everything itself.
        /// </summary>
        private async void ListCustomObjects(object sender, EventArgs e)
        {
            try
            {
                _listObjects.Enabled = false;
                var existingCustomObjects = _objects.Items.Select(li => (li.Value as CustomObjectSettings)?.Id).Where(id => id != null).ToList();

                using var client = HubspotApiClient.CreateApiClient(
                    ((CrmAddinBase)Addin).CreateLoggingHttpHandler,
                    _useApiKey.Selected ? _apiKey.Value : null,
                    _useAccessToken.Selected ? _accessToken.Value : null);

                try
                {
                    string paging = "";
                    using var cancellationTokenSource = new CancellationTokenSource();
                    do
                    {
                        var schemaList = await client.ListSchemasAsync(false, paging, cancellationTokenSource.Token).ConfigureAwait(true);
                        foreach (var schema in schemaList.Results)
                        {
                            // In hubspot, schemas without any phone number properties can never be referenced
                            // by any other resource, so don't list them.
                            if (!schema.Properties.Any(p => !p.Archived && !p.Calculated && "phonenumber".Equals(p.FieldType)))
                                continue;
                            // Existing items are matched to schemas by schema Id.
                            var li = _objects.Items.FirstOrDefault(li => li.Value is CustomObjectSettings settings && settings.Id == schema.Id);
                            if (li == null)
                            {
                                _objects.Items.Add(new OptionList.ListItem(new CustomObjectSettings
                                {
                                    Id = schema.Id,
                                    Enabled = true,
                                    FullyQualifiedName = schema.FullyQualifiedName,
                                    LastCache = default,
                                    PluralLabel = schema.Labels.Plural,
                                }, schema.Labels.Plural, true, _objects));
                            }
                            else
                            {
                                // Striking the id keeps this item in the grid; the label is
                                // updated on both the item and its settings so a later save stores
                                // the new plural label.
                                existingCustomObjects.Remove(schema.Id);
                                li.Label = schema.Labels.Plural;
                                (li.Value as CustomObjectSettings).PluralLabel = schema.Labels.Plural;
                            }
                        }
                        paging = schemaList.Paging?.Next?.After;
                        // The error tip is cleared only once the last page has arrived.
                        if (string.IsNullOrEmpty(paging))
                            _error.Value = "";
                    } while (!cancellationTokenSource.IsCancellationRequested && !string.IsNullOrEmpty(paging));
                }
                catch (HubspotMissingScopesException hmse) { Logger.Exception(hmse); _error.Value = $"Could not list custom objects. {hmse.Message}"; }
                catch (UserFriendlyException ufex) { Logger.Exception(ufex); _error.Value = $"Could not list custom objects. {ufex.Message}"; }

                // Walks backwards so RemoveAt doesn't shift indices not yet visited.
                for (int i = _objects.Items.Count - 1; i >= 0; --i)
                {
                    if (_objects.Items[i].Value is CustomObjectSettings settings && existingCustomObjects.Contains(settings.Id))
                        _objects.Items.RemoveAt(i);
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                _error.Value = "Could not list custom objects.";
            }
            finally
            {
                // The button is re-enabled only when the token radio is selected and the token
                // still has the expected shape.
                _listObjects.Enabled = _useAccessToken.Selected && LooksLikeAccessToken(_accessToken.Value);
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // disposedValue makes repeated calls do nothing, and owned objects are released only
            // when disposing is true.
            if (!disposedValue)
            {
                if (disposing)
                {
                    _listOwners?.Dispose();
                    _httpClient?.Dispose();
                    _httpClient = null;
                }
                disposedValue = true;
            }
        }
        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
