/*
 * Builds and drives the settings page for one CRM addin: the constructor creates wrapped web
 * controls and wires their events so user edits are written into the current
 * CrmAddinModelViewModel, and UpdateControls pushes that view model's state back into the
 * controls. The host must assign Addin before Configuration, because the Configuration setter
 * reads the addin to build the CRM-specific content. SetLoaded then binds every control to the
 * parent web window and loads that content, and CreateContent arranges the controls into titled
 * sections. Application capabilities arrive through ApplyCaps and HandleCapReady and gate the
 * activity controls, while connection checks, test searches, record opening and addin updates are
 * raised as events whose Starting and Completed callbacks update this page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.X.ConfigContent;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Common.X.Utils;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Extensions;
using IXRIRIX.Presentation.Fragments.Configuration;
using IXRIRIX.Presentation.ViewModels;
using IXRIRIX.Presentation.X.Misc;
using IXRIRIX.Presentation.X.Views;

namespace IXRIRIX.Presentation.X.Fragments.Configuration
{
    /// <summary>
    /// Registered for the Crms fragment type, the same type passed to the base constructor;
    /// implements the CRM addin editing interface through the Addin and Configuration setters, the
    /// four events and the capability methods.
    /// </summary>
    [ConfigFragment(ConfigFragmentType.Crms)]
    public class CrmCfgFragment :
            BaseCfgFragment,
            IEditCrmAddinCfgFragment
    {
        /// <summary>
        /// Wrappers for the page controls; each is created in the constructor but gets its parent
        /// window only in SetLoaded.
        /// </summary>
        private readonly ContentElementWrapper _nameTextBox;
        private readonly ContentElementWrapper _enabledButton;
        private readonly ContentElementWrapper _cacheCheckBox;
        private readonly ContentElementWrapper _cacheFreqNumBox;
        /// <summary>
        /// Stays null when IsCrmActivityAllowed is false at construction, as do
        /// _showActivitiesOnCallCheckBox and _popAutomaticallySelectBox, which is why SetLoaded,
        /// CreateContent and UpdateControls test these fields before use.
        /// </summary>
        private readonly ContentElementWrapper _createActivityOnCallEndCheckBox;
        private readonly ContentElementWrapper _showActivitiesOnCallCheckBox;
        private readonly ContentElementWrapper _checkConnectionButton;
        private readonly ContentElementWrapper _testSearchButton;
        /// <summary>
        /// Holds the last value given to the Configuration setter, which also uses it to build
        /// _crmContent.
        /// </summary>
        private ICrmConfiguration _configuration;
        /// <summary>
        /// The view model being edited: control handlers write into it, and its PropertyChanged
        /// event drives UpdateControls.
        /// </summary>
        private CrmAddinModelViewModel _addin;
        /// <summary>
        /// CRM-specific settings section built from the addin type and configuration; the
        /// Configuration setter disposes and replaces it, and Detached disposes it.
        /// </summary>
        private ICrmContent _crmContent;
        private readonly ContentElementWrapper _cacheStatusLabel;
        private readonly ContentElementWrapper _popAutomaticallySelectBox;
        private readonly ContentElementWrapper _cacheFreqGroupBox;
        private readonly ContentElementWrapper _cacheFreqUnitsSelectBox;
        private readonly ContentElementWrapper _updateButton;
        /// <summary>
        /// Texts for _enabledButton, which offers the action opposite to the current state, so an
        /// enabled addin shows Disable.
        /// </summary>
        private const string DisableString = "Disable";
        private const string EnableString = "Enable";
        /// <summary>
        /// Readiness of each application capability; UpdateControls reads AppCap.CrmActivityControl
        /// from it and treats a missing key as false.
        /// </summary>
        private Dictionary<AppCap, bool> _caps = new Dictionary<AppCap, bool>();

        public CrmCfgFragment(BaseView parent) : base(parent, ConfigFragmentType.Crms)
        {
            // No addin is known yet, so these controls get their values later from UpdateControls.
            _nameTextBox = ContentElement.CreateWithNewId("TextBox")
                                .WithTitle("Name")
                                .WithWidth("md")
                                .CreateWrapper();
            // Detaches AddinOnPropertyChanged while writing the name, so the change does not run
            // UpdateControls and push the value back into the box the user is typing in.
            _nameTextBox.TextChanged += (sender, args) =>
                                        {
                                            if(_addin != null)
                                            {
                                                _addin.PropertyChanged -= AddinOnPropertyChanged;
                                                _addin.Name = args.Value;
                                                _addin.PropertyChanged += AddinOnPropertyChanged;
                                            }
                                        };
            // Starts with the Disable text; UpdateControls replaces it once an addin is assigned.
            _enabledButton = ContentElement.CreateWithNewId("Button")
                                .WithTitle("Enabled")
                                .WithWidth("md")
                                .WithText(DisableString)
                                .CreateWrapper();
            _enabledButton.ButtonClick += (sender, args) => OnEnabled();

            // Hidden until UpdateControls finds that the addin reports CanUpdate.
            _updateButton = ContentElement.CreateWithNewId("Button")
                                .WithTitle("Update available")
                                .WithWidth("md")
                                .WithText("Update")
                                .WithImportant()
                                .WithVisible(false)
                                .CreateWrapper();
            _updateButton.ButtonClick += (sender, args) =>
                                        {
                                            // The update itself runs in the UpdateCrmAddin
                                            // handler, and Completed receives its boolean result
                                            // and any exception. On an exception the error is
                                            // shown and nothing more happens; on a true result
                                            // outside partner mode the user is asked whether to
                                            // restart, and the client restarts only on Yes.
                                            UpdateCrmAddin?.Invoke(this, new AsyncEventArgsWithResult<bool>
                                                                        {
                                                                            Completed = async (res, exception) =>
                                                                                        {
                                                                                            if(exception != null)
                                                                                            {
                                                                                                await MessageBoxUtils.ShowException(exception, "Error");
                                                                                                return;
                                                                                            }
                                                                                            if(!UcEnvironment.IsPartnerMode
                                                                                                && res)
                                                                                            {
                                                                                                if(await Platform.Current.ShowQuestionDialog("Addin has been updated".Translate(), "The addin has been updated. Do you want to restart the client?".Translate(), DialogStyle.YesNo) ==
                                                                                                   DialogResult.Yes)
                                                                                                {
                                                                                                    Platform.Current.Restart();
                                                                                                }
                                                                                            }
                                                                                        }
                                                                        });
                                        };
            _cacheCheckBox = ContentElement.CreateWithNewId("CheckBox")
                                .WithTitle("Cache")
                                .CreateWrapper();
            // Stores the checked state in Cached through SetSilent, as the unit, frequency and
            // activity handlers below do for their own properties.
            _cacheCheckBox.Toggle += (sender, args) =>
            {
                _addin.SetSilent(v =>
                {
                    v.Cached = args.Value;
                });
            };
            // Lists every CacheFrequencyUnit except unknown, showing the translated description
            // and using the enum's string value as the item value, which the change handler turns
            // back into the enum with ToEnum.
            _cacheFreqUnitsSelectBox = ContentElement.CreateWithNewId("SelectBox")
                                        .WithWidth("md")
                                        .WithComboboxItems(EnumViewModel.FromEnum<CacheFrequencyUnit>(f => f != CacheFrequencyUnit.unknown)
                                                                        .Select(s => new ComboBoxItem(s.TranslatedDescription, s.StringValue)).ToArray())
                                        .CreateWrapper();
            _cacheFreqUnitsSelectBox.SelectBoxChanged += (sender, args) => _addin.SetSilent(v =>
            {
                v.CacheFrequencyUnit = args.Value.ToEnum<CacheFrequencyUnit>();
            });
            // The box is limited to 1 through 999, but the handler below still parses the text
            // itself.
            _cacheFreqNumBox = ContentElement.CreateWithNewId("NumTextBox")
                                .WithWidth("md")
                                .WithMinValue(1)
                                .WithMaxValue(999)
                                .CreateWrapper();
            _cacheFreqNumBox.TextChanged += (sender, args) =>
            {
                // Text that is not an integer, such as an empty box while the user retypes, leaves
                // CacheFrequency unchanged; for "15" the value 15 is stored.
                if(int.TryParse(args.Value, out var val))
                {
                    _addin.SetSilent(v =>
                    {
                        v.CacheFrequency = val;
                    });
                }
            };
            // Groups the number and unit boxes under one title, so CreateContent adds this group
            // rather than the two boxes.
            _cacheFreqGroupBox = ContentElement.CreateWithNewId("ControlGroup")
                                    .WithElements(_cacheFreqNumBox.Element,
                                                    _cacheFreqUnitsSelectBox.Element)
                                    .WithTitle("Cache frequency")
                                    .CreateWrapper();
            _cacheStatusLabel = ContentElement.CreateWithNewId("Label")
                                .WithTitle("Status")
                                .WithWidth("md")
                                .WithText("Unknown")
                                .CreateWrapper();
            // The activity controls are built only when the branding allows them at construction
            // time; otherwise their fields stay null.
            if (IsCrmActivityAllowed)
            {
                _popAutomaticallySelectBox = ContentElement.CreateWithNewId("SelectBox")
                    .WithTitle("Pop automatically on inbound")
                    .WithWidth("md")
                    .WithComboboxItems(EnumViewModel.FromEnum<CrmActivityAutoPopOption>((Func<CrmActivityAutoPopOption, bool>)null)
                        .Select(s => new ComboBoxItem(s.TranslatedDescription, s.StringValue)).ToArray())
                    .CreateWrapper();
                _popAutomaticallySelectBox.SelectBoxChanged +=
                    (sender, args) => _addin.SetSilent(v => { v.AutoPopOption = args.Value.ToEnum<CrmActivityAutoPopOption>(); });

                _createActivityOnCallEndCheckBox = ContentElement.CreateWithNewId("CheckBox")
                    .WithTitle("Create activity on call end")
                    .CreateWrapper();
                _createActivityOnCallEndCheckBox.Toggle +=
                    (sender, args) => _addin.SetSilent(v => { v.CreateActivityOnCallEnd = args.Value; });

                _showActivitiesOnCallCheckBox = ContentElement.CreateWithNewId("CheckBox")
                    .WithTitle("Allow manual creation of call activities")
                    .CreateWrapper();
                _showActivitiesOnCallCheckBox.Toggle +=
                    (sender, args) => _addin.SetSilent(v => { v.ShowActivityOnCall = args.Value; });
            }
            _checkConnectionButton = ContentElement.CreateWithNewId("Button")
                                            .WithTitle("Check connection")
                                            .WithWidth("md")
                                            .WithText("Check")
                                            .CreateWrapper();
            _checkConnectionButton.ButtonClick += (sender, args) => OnCheckConnection();
            // Clicking opens the test search form rather than searching directly.
            _testSearchButton = ContentElement.CreateWithNewId("Button")
                                    .WithWidth("md")
                                    .WithTitle("Test search")
                                    .WithPlaceholder("Input number")
                                    .WithText("Test...")
                                    .CreateWrapper();
            _testSearchButton.ButtonClick += (sender, args) => OnTestSearchWithForm();
        }

        /// <summary>
        /// True only when the branding enables CRM activities and does not hide their controls;
        /// CrmActivity true with HideCrmActivityControl true gives false, so no activity controls
        /// are built.
        /// </summary>
        private bool IsCrmActivityAllowed => Branding.Behaviour.CrmActivity.Value &&
                                             !Branding.Behaviour.HideCrmActivityControl.Value;

        /// <summary>
        /// Binds each wrapper to the parent view, which must be a MyWebWindow.WebWindow for the
        /// casts to succeed; the optional activity controls are bound only if they were created.
        /// The CRM-specific content is loaded last, and only if the Configuration setter created
        /// one.
        /// </summary>
        public override void SetLoaded()
        {
            _nameTextBox.Parent = (MyWebWindow.WebWindow)Parent;
            _enabledButton.Parent = (MyWebWindow.WebWindow)Parent;
            _updateButton.Parent = (MyWebWindow.WebWindow)Parent;
            _cacheCheckBox.Parent = (MyWebWindow.WebWindow)Parent;
            _cacheFreqNumBox.Parent = (MyWebWindow.WebWindow)Parent;
            _cacheFreqUnitsSelectBox.Parent = (MyWebWindow.WebWindow)Parent;
            _cacheFreqGroupBox.Parent = (MyWebWindow.WebWindow)Parent;
            _cacheStatusLabel.Parent = (MyWebWindow.WebWindow)Parent;
            _checkConnectionButton.Parent = (MyWebWindow.WebWindow)Parent;
            _testSearchButton.Parent = (MyWebWindow.WebWindow)Parent;
            if (_popAutomaticallySelectBox != null)
                _popAutomaticallySelectBox.Parent = (MyWebWindow.WebWindow)Parent;
            if (_createActivityOnCallEndCheckBox != null)
                _createActivityOnCallEndCheckBox.Parent = (MyWebWindow.WebWindow)Parent;
            if (_showActivitiesOnCallCheckBox != null)
                _showActivitiesOnCallCheckBox.Parent = (MyWebWindow.WebWindow)Parent;
            _crmContent?.Load(Parent);
        }

        /// <summary>
        /// Disposes the CRM-specific content when it implements IDisposable; the field keeps its
        /// reference.
        /// </summary>
        public override void Detached()
        {
            base.Detached();
            (_crmContent as IDisposable)?.Dispose();
        }

        /// <summary>
        /// Builds the sections in display order: an untitled one with name, enabled and update
        /// controls, then the CRM-specific section when one exists, then Caching, Activities and
        /// Integration test.
        /// </summary>
        public override Content[] CreateContent()
        {
            var contents = new List<Content>();

            contents.Add(new Content(null, new[]
                        {
                            _nameTextBox.Element,
                            _enabledButton.Element,
                            _updateButton.Element
                        }
                    ));
            var crmContent = _crmContent?.CreateContent();
            if (crmContent != null)
                contents.Add(crmContent);
            contents.Add(new Content("Caching".Translate(), new[]
                                                             {
                                                                 _cacheCheckBox.Element,
                                                                 _cacheFreqGroupBox.Element,
                                                                 _cacheStatusLabel.Element
                                                             }));
            // Tests only the CrmActivity flag, not IsCrmActivityAllowed; when
            // HideCrmActivityControl is set the activity fields are null, the section stays empty
            // and the Any check leaves it out.
            if (Branding.Behaviour.CrmActivity.Value)
            {
                // Starts from an empty element list and adds only the controls that were created.
                Content activityContents = new Content("Activities".Translate(), Enumerable.Empty<ContentElement>());
                if (_popAutomaticallySelectBox != null)
                    activityContents.Elements.Add(_popAutomaticallySelectBox.Element);
                if (_createActivityOnCallEndCheckBox != null)
                    activityContents.Elements.Add(_createActivityOnCallEndCheckBox.Element);
                if (_showActivitiesOnCallCheckBox != null)
                    activityContents.Elements.Add(_showActivitiesOnCallCheckBox.Element);
                if (activityContents.Elements.Any())
                    contents.Add(activityContents);
            }

            contents.Add(new Content("Integration test".Translate(), new[]
                                                                     {
                                                                         _checkConnectionButton.Element,
                                                                         _testSearchButton.Element
                                                                     }));

            return contents.ToArray();
        }

        /// <summary>
        /// Moves the PropertyChanged subscription from the previous view model to the new one, so
        /// changes on a replaced addin no longer refresh this page, then refreshes the controls; a
        /// null value just removes the subscription, and UpdateControls returns early.
        /// </summary>
        public CrmAddinModelViewModel Addin
        {
            set
            {
                if (_addin != null)
                    _addin.PropertyChanged -= AddinOnPropertyChanged;
                _addin = value;
                if (_addin != null)
                    _addin.PropertyChanged += AddinOnPropertyChanged;
                UpdateControls();
            }
        }

        /// <summary>
        /// Unsubscribes during the refresh so that any property change raised while the controls
        /// are updated does not call this handler again and nest another refresh.
        /// </summary>
        private void AddinOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            _addin.PropertyChanged -= AddinOnPropertyChanged;
            UpdateControls();
            _addin.PropertyChanged += AddinOnPropertyChanged;
        }

        /// <summary>
        /// Setting a configuration disposes the current CRM-specific content and, unless the addin
        /// is IsOsab, builds a new one from the addin's type name, legacy flag and the new
        /// configuration; it reads _addin, so Addin must already be set.
        /// </summary>
        public ICrmConfiguration Configuration
        {
            get => _configuration;
            set
            {
                _configuration = value;
                (_crmContent as IDisposable)?.Dispose();
                if (!_addin.IsOsab)
                {
                    _crmContent = CrmContentProviderFactory.Default.CreateContent(_addin.TypeName,
                                                                                _addin.AddinModel.Type.IsLegacy,
                                                                                value);
                }
            }
        }

        /// <summary>
        /// PerformTestSearch and PerformTestAction carry the test window's telephone lookup and
        /// record opening, PerformTestLoad the connection check and UpdateCrmAddin the update
        /// button; handlers report back through the Completed callbacks in the event arguments.
        /// </summary>
        public event EventHandler<TestSearchEventArgs> PerformTestSearch;
        public event EventHandler<TestSearchEventArgs> PerformTestAction;
        public event EventHandler<AsyncEventArgs> PerformTestLoad;
        public event EventHandler<AsyncEventArgsWithResult<bool>> UpdateCrmAddin;
        /// <summary>
        /// Replaces the whole capability table: each capability in the set is marked ready when its
        /// numeric enum value is above zero, so a member with value 0 starts as not ready and one
        /// with value 3 as ready. Capabilities left out of the set read as false, and the controls
        /// are refreshed afterwards.
        /// </summary>
        public void ApplyCaps(ISet<AppCap> caps)
        {
            _caps = caps.ToDictionary(d => d, d => (int)d > 0);
            UpdateControls();
        }

        /// <summary>
        /// Adds or overwrites one capability's readiness, for example turning on one that ApplyCaps
        /// left false, and refreshes the controls.
        /// </summary>
        public void HandleCapReady(AppCap cap, bool isReady)
        {
            _caps[cap] = isReady;
            UpdateControls();
        }

        /// <summary>
        /// Flips Enabled on the view model, then sets the button text from the new value, so after
        /// enabling the button reads Disable.
        /// </summary>
        private void OnEnabled()
        {
            _addin.SetSilent(v =>
            {
                v.Enabled = !v.Enabled;
            });
            _enabledButton.UpdateText(_addin.Enabled ? DisableString : EnableString);
        }

        /// <summary>
        /// The check itself runs in the PerformTestLoad handler; Starting disables the button
        /// against a second click, and Completed shows either the error or a Loaded message and
        /// enables the button again in both cases.
        /// </summary>
        private void OnCheckConnection()
        {
            PerformTestLoad.Raise(this, new AsyncEventArgs
                                        {
                                            Starting = () =>
                                                        {
                                                            _checkConnectionButton.UpdateEnabled(false);
                                                            return Task.FromResult(true);
                                                        },
                                            Completed = (exception) =>
                                                        {
                                                            if (exception != null)
                                                            {
                                                                Platform.Current.ShowException(exception, "Error");
                                                            }
                                                            else
                                                            {
                                                                Platform.Current.ShowMessageBox("Check connection".Translate(),
                                                                                                  "Loaded".Translate());
                                                            }

                                                            _checkConnectionButton.UpdateEnabled(true);
                                                        }
                                        });
        }

        /// <summary>
        /// Opens a modal test window and forwards its two requests as this page's events;
        /// WaitForLoaded runs before ShowModal, and the using block disposes the window once
        /// ShowModal returns.
        /// </summary>
        private void OnTestSearchWithForm()
        {
            using (var testSearchWindow = new TestSearchWindow())
            {
                // Opening a record reports only failures: a successful result is ignored, and an
                // exception shows a fixed message rather than the exception text.
                testSearchWindow.PerformTestAction += (sender, args) =>
                {
                    PerformTestAction.Raise(this, new TestSearchEventArgs(args.Tel)
                    {
                        RecordId = args.RecordId,
                        Starting = () => Task.FromResult(true),
                        Completed = async (result, exception) =>
                        {
                            if (exception != null)
                            {
                                await Platform.Current.ShowMessageBox("Failed to show record. Please check your configuration and try again.".Translate(),
                                                            "Error".Translate());
                            }
                        }
                    });
                };

                testSearchWindow.PerformTestSearch += (sender, args) =>
                {
                    // Captures the sender window so the callbacks can show its loading state and
                    // hand it the records or the exception together with the searched telephone
                    // value.
                    var window = (TestSearchWindow)sender;
                    PerformTestSearch.Raise(this, new TestSearchEventArgs(args.Tel)
                                            {
                                                Starting = () =>
                                                        {
                                                            window.SetLoading(true);
                                                            return Task.FromResult(true);
                                                        },
                                                Completed = (records, exception) =>
                                                            {
                                                                window.SetLoading(false);
                                                                window.LoadRecords(args.Tel,
                                                                                    records,
                                                                                    exception);
                                                            }
                                            });
                };
                testSearchWindow.WaitForLoaded();
                testSearchWindow.ShowModal();
            }
        }

        /// <summary>
        /// Copies _addin into a local so the whole refresh reads one view model, and does nothing
        /// while none is assigned.
        /// </summary>
        private void UpdateControls()
        {
            var addin = _addin;
            if (addin == null)
                return;

            _nameTextBox.UpdateValue(addin.Name);
            // Name and Enabled are locked when IsOsab is set, while the cache and activity
            // controls below compare OsabKind with Osab instead.
            _nameTextBox.UpdateEnabled(!addin.IsOsab);
            _enabledButton.UpdateText(addin.Enabled ? DisableString : EnableString);
            _enabledButton.UpdateEnabled(!addin.IsOsab);
            _updateButton.UpdateVisible(addin.CanUpdate);
            _updateButton.UpdateTitle(addin.TranslatedUpdatePhrase);
            _updateButton.UpdateLabelInfo(addin.UpdateAdvisory);
            int cacheFrequency = addin.CacheFrequency;
            bool osab = addin.OsabKind == OsabKind.Osab;
            _cacheFreqNumBox.UpdateValue(cacheFrequency);
            // Cache controls are editable only for a non-Osab addin that can cache, and the Cache
            // checkbox also needs CanSearch; CanCache true with CanSearch false leaves frequency
            // and unit editable but the checkbox disabled.
            _cacheFreqNumBox.UpdateEnabled(!osab && addin.CanCache);
            _cacheFreqUnitsSelectBox.UpdateValue(addin.CacheFrequencyUnit.ToString());
            _cacheFreqUnitsSelectBox.UpdateEnabled(!osab && addin.CanCache);
            _cacheCheckBox.UpdateValue(addin.Cached);
            _cacheCheckBox.UpdateEnabled(!osab && addin.CanCache && addin.CanSearch);
            _testSearchButton.UpdateEnabled(addin.AddinModel.HasSearchFeature);
            // Each activity checkbox needs a non-Osab addin, the CrmActivityControl capability
            // marked ready in _caps and its own addin flag, while the auto-pop box needs only a
            // non-Osab addin; the null-conditional calls skip controls that were never built.
            var activityCapEnabled = !osab &&
                                     _caps.GetValueOrDefault(AppCap.CrmActivityControl);
            _createActivityOnCallEndCheckBox?.UpdateValue(addin.CreateActivityOnCallEnd);
            _createActivityOnCallEndCheckBox?.UpdateEnabled(activityCapEnabled && addin.CanCreateActivity);
            _showActivitiesOnCallCheckBox?.UpdateValue(addin.ShowActivityOnCall);
            _showActivitiesOnCallCheckBox?.UpdateEnabled(activityCapEnabled && addin.CanShowActivity);
            _popAutomaticallySelectBox?.UpdateValue(addin.AutoPopOption.ToString());
            _popAutomaticallySelectBox?.UpdateEnabled(!osab);
            // Shows the addin's translated cache status, replacing the initial Unknown text.
            _cacheStatusLabel.UpdateText(addin.TranslatedCacheStatusText);
        }
    }
}
