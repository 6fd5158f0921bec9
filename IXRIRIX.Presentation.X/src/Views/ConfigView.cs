/*
 * Drives a configuration window whose side menu and content are rendered by a script front end,
 * using groups of menu item view models as the source. Calls from the front end (cancel, help,
 * delete, save, menu click) come in through Callback handlers and go out as .NET events, and data
 * goes back through SendFromCSharp. When an item's IsSelected turns true, SelectItem asks the
 * front end to select it; if that returns false, ContentWanted is raised and its Completed
 * callback renders the fragments. The menu array and the list of loaded fragments are shared by
 * these handlers. The view also creates config fragments from a static type map and updates an
 * add-in's menu title when an event bus message renames it.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Common.X.Utils;
using IXRIRIX.Common.X.ConfigContent;
using IXRIRIX.Presentation;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Misc;
using IXRIRIX.Presentation.Managers;
using IXRIRIX.Presentation.ViewModels;
using IXRIRIX.Presentation.ViewModels.ProductInfo;
using IXRIRIX.Presentation.X.Fragments.Configuration;
using IXRIRIX.Presentation.AddIns;
using IXRIRIX.Presentation.Services.EventBusMessages;
using IXRIRIX.Presentation.Fragments;

using IXRIRIX.Presentation.X.Presenter;

using MyWebWindow;

namespace IXRIRIX.Presentation.X.Views
{
    [ViewBehaviour(ViewCreationMethod.Default, ShowOnNavigate = false)]
    public partial class ConfigView : BaseTranslatableView, IConfigMenuFragment, IConfigFragmentProvider, IEventBusFragment
    {
        public event EventHandler<FragmentsConfigMenuItemViewModelEventArgs> ContentWanted;
        public event EventHandler<ConfigMenuItemViewModelEventArgs> MenuItemClicked;
        /// <summary>
        /// Handlers receive an AsyncEventArgs whose Completed callback either shows the exception
        /// and keeps the window open, or closes the window.
        /// </summary>
        public event EventHandler<AsyncEventArgs> Save;
        public event EventHandler<ConfigMenuItemViewModelEventArgs> Delete;
        public event EventHandler<ConfigMenuItemViewModelEventArgs> Help;
        public event EventHandler<MoveConfigMenuItemViewModelEventArgs> MoveItem;

        protected override string OriginalTitle { get { return Title; } }
        public IConfigFragmentProvider ConfigFragmentProvider { get { return this; } }

        /// <summary>
        /// Setter only. Handlers are removed from the old groups before the new array is stored, so
        /// old items can no longer trigger selection. The new groups are then wired and the side
        /// menu is rebuilt.
        /// </summary>
        public ConfigGroupMenuItemViewModel[] MenuItems
        {
            set
            {
                UnwireEvents();
                _menuItems = value;
                WireEvents();
                ReloadMenu();
            }
        }

        /// <summary>
        /// Searches every group and returns the first item marked selected, or null if none is.
        /// </summary>
        ConfigMenuItemViewModel SelectedItem => _menuItems.SelectMany(f => f.Items).FirstOrDefault(f => f.IsSelected);

        /// <summary>
        /// Branding and translation run before the presenter receives the view and before Show.
        /// </summary>
        protected override void OnLoaded(JavaScriptEventEventArgs e)
        {
            base.OnLoaded(e);
            this.ApplyBranding(null);
            Translate();
            _presenter.View = this;
            Show();
        }

        [BrandableMethod]
        void OnBranding([Brandable("GeneralWarningImage", Modifier = BrandingModifiers.ToLight)] RawImage warningImage)
        {
            // The warning icon goes to the front end as a data URI, posted to run 200 ms later
            // rather than immediately.
            this.Post(() => this.SendFromCSharp("load_icons", new { image = warningImage.ToDataUri() }), TimeSpan.FromMilliseconds(200));
        }

        void ItemsOnListChanged(object sender, ListChangedEventArgs e)
        {
            // Only structural list changes rewire and rebuild the menu. ItemChanged is skipped
            // because per-item property changes already arrive through ItemOnPropertyChanged.
            if (e.ListChangedType != ListChangedType.ItemChanged)
            {
                WireEvents((IEnumerable<ConfigMenuItemViewModel>)sender);
                ReloadMenu();
            }
        }

        void ItemOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var item = sender.Cast<ConfigMenuItemViewModel>();
            // Only an item becoming selected triggers work; an item being deselected is ignored.
            if (e.PropertyName == "IsSelected" && item.IsSelected)
            {
                SelectItem(item);
            }
        }

        void UnwireEvents()
        {
            foreach (var group in _menuItems.ToEnumerableWithNullCheck())
            {
                group.Items.ListChanged -= ItemsOnListChanged;
                // Passing false only detaches the per-item PropertyChanged handlers.
                WireEvents(group.Items, false);
            }
        }

        void WireEvents()
        {
            foreach (var group in _menuItems.ToEnumerableWithNullCheck())
            {
                group.Items.ListChanged += ItemsOnListChanged;
                WireEvents(group.Items);
            }
        }

        void WireEvents(IEnumerable<ConfigMenuItemViewModel> enumerable, bool wire=true)
        {
            foreach (var item in enumerable)
            {
                // Unsubscribing first keeps each item subscribed at most once, even when an item
                // is wired again after a list change. In C#, removing a handler that isn't
                // attached does nothing.
                item.PropertyChanged -= ItemOnPropertyChanged;
                if (wire)
                    item.PropertyChanged += ItemOnPropertyChanged;
            }
        }

        /// <summary>
        /// Visits fragments in the order LoadContent added them and stops at the first one whose
        /// callback returns true.
        /// </summary>
        void HandleEvent(Func<BaseCfgFragment, bool> callback)
        {
            foreach (var fragment in _fragments)
            {
                if (callback(fragment))
                    break;
            }
        }

        [Callback("cancel")]
        void OnCancel(EventData args)
        {
            Close();
        }

        [Callback("help")]
        void OnHelp(EventData args)
        {
            Help?.Invoke(this, new ConfigMenuItemViewModelEventArgs(SelectedItem));
        }

        [Callback("delete")]
        void OnDelete(EventData args)
        {
            Delete?.Invoke(this, new ConfigMenuItemViewModelEventArgs(SelectedItem));
        }

        [Callback("save")]
        void OnSave(EventData args)
        {
            // Starting reports an already completed true result. Completed either shows the error
            // and returns, or closes the view on success.
            Save?.Invoke(this, new AsyncEventArgs
            {
                Starting = ()=>Task.FromResult(true),
                Completed = (exception) =>
                {
                    if (exception != null)
                    {
                        MessageBoxUtils.ShowException(exception, "Error");
                        return;
                    }

                    Close();
                }
            });
        }

        [Callback("set_sidemenu_item")]
        void OnMenuItemClicked(EventData args)
        {
            // The payload is formatted as a string and matched against item ids across all groups.
            // First throws InvalidOperationException when no item has that id.
            var id = $"{args.Payload}";
            var item = _menuItems.SelectMany(s => s.Items).First(f=>f.Id==id);
            MenuItemClicked.Raise(this, new ConfigMenuItemViewModelEventArgs(item));
        }

        void SelectItem(ConfigMenuItemViewModel s)
        {
            // The front end's boolean reply decides the path; only a false reply makes the view
            // request content itself.
            if (!this.SendFromCSharpAs<bool>("set_sidemenu_item", s.Id))
            {
                OnContentWanted(s);
            }
        }

        void ReloadMenu()
        {
            // Builds anonymous objects that the front end receives as the menu model: one entry
            // per group, each with its nested items.
            var menu = _menuItems.ToEnumerableWithNullCheck().Select(s => new
            {
                id = s.Id,
                title = s.TranslatedTitle,
                expanded = s.IsExpanded,
                icon = s.Icon.ToDataUri(),
                items = s.Items.ToEnumerableWithNullCheck().Select(z =>
                    {
                        var error = (object)null;
                       // An item's own Error takes precedence. An add-in item that has an error
                       // and is also disabled shows the error message as its tooltip, not
                       // "Disabled".
                       if (z.Error != null)
                        {
                            error= new
                            {
                                type="WarningImage",
                                tooltip=z.Error.Message
                            };
                                
                        }
                        else if (z.IsAddin && !z.IsAddinEnabled)
                        {
                            error = new
                            {
                                type = "WarningImage",
                                tooltip = "Disabled".Translate()
                            };
                         }

                        return new
                        {
                            id = z.Id,
                            title = z.TranslatedDisplayText,
                            removable = z.CanDelete,
                            selected = z.IsSelected,
                            hasHelp = z.CanHelp,
                            error = error
                        };
                    }).ToArray()
            }).ToArray();
            this.SendFromCSharp("load_sidemenu_config", menu);
            // After the menu is sent, a click is raised for the selected item, or for the first
            // item of all groups if none is selected. If there are no items at all, the event
            // carries a null item.
            this.Post(() =>
            {
                var item = _menuItems.SelectMany(s => s.Items).FirstOrDefault(f => f.IsSelected);
                if (item == null)
                {
                    item = _menuItems.SelectMany(s => s.Items).FirstOrDefault();
                }
                MenuItemClicked.Raise(this, new ConfigMenuItemViewModelEventArgs(item));
            });
        }

        void LoadContent(string id, string title, IEnumerable<IFragment> fragments)
        {
            // Null fragments and any that aren't BaseCfgFragment are dropped. The rest are added
            // to _fragments so that HandleEvent can reach them.
            var cfgFragments = fragments.Where(w => w != null).OfType<BaseCfgFragment>().ToArray();                  
            cfgFragments.ForEach(f => _fragments.Add(f));
            // Each fragment may produce several content entries; null entries are removed before
            // the array is sent.
            var content = cfgFragments
                .SelectMany(s=>s.CreateContent().ToEnumerableWithNullCheck())
                .Where(w=>w!=null)
                .ToArray();
                                
            this.SendFromCSharp("load_content", content);
            foreach(var fragment in cfgFragments)
            {
                // SetLoaded runs only after the content has been sent, and Translate then runs
                // again over the view.
                fragment.SetLoaded();
            }
            Translate();
        }

        void OnContentWanted(ConfigMenuItemViewModel menuItem)
        {
            ContentWanted.Raise(
                this,
                new FragmentsConfigMenuItemViewModelEventArgs(menuItem)
                {
                    Completed = (fragments, exception) =>
                    {
                        // On failure the exception is shown and nothing is loaded.
                        if (exception != null)
                        {
                            Platform.Current.ShowException(exception, "Error");
                            return;
                        }

                        LoadContent(menuItem.Id, menuItem.TranslatedDisplayText, fragments);
                    }
                }
            );
        }

        /// <summary>
        /// Maps each fragment type to the class CreateConfigFragment instantiates; a type missing
        /// from the map yields a null fragment.
        /// </summary>
        static readonly Dictionary<ConfigFragmentType, Type> FragmentToTypeMap = new Dictionary<ConfigFragmentType, Type>
        {
            {ConfigFragmentType.PreviewBar,typeof(PreviewWindowCfgFragment)},
            {ConfigFragmentType.Separator,typeof(SeparatorCfgFragment)},
            {ConfigFragmentType.Language,typeof(LanguageCfgFragment)},
            {ConfigFragmentType.CallToolbar,typeof(CallToolbarCfgFragment)},
            {ConfigFragmentType.Analytics,typeof(AnalyticsCfgFragment)},
            {ConfigFragmentType.Update,typeof(UpdateCfgFragment)},
            {ConfigFragmentType.Logging,typeof(LoggingCfgFragment)},
            {ConfigFragmentType.NewIntegration,typeof(AddNewIntegrationCfgFragment)},
            {ConfigFragmentType.Addin, typeof(AddinCfgFragment) },
            {ConfigFragmentType.Logo,typeof(LogoCfgFragment)},
            {ConfigFragmentType.Crms,typeof(CrmCfgFragment)},
            {ConfigFragmentType.Actions, typeof(ActionsCfgFragment) },
            {ConfigFragmentType.AppBar,typeof(AppBarCfgFragment)},
            {ConfigFragmentType.AssistedDialing,typeof(AssistedDialingCfgFragment)},
            {ConfigFragmentType.AudioCodecs,typeof(AudioCodecsCfgFragment)},
            {ConfigFragmentType.AudioDevices,typeof(AudioDevicesCfgFragment)},
            {ConfigFragmentType.AudioProcessing,typeof(AudioProcessingCfgFragment)},
            {ConfigFragmentType.Anp,typeof(AnpCfgFragment)},
            {ConfigFragmentType.LicensingInfo, typeof(LicensingInfoCfgFragment) },
            {ConfigFragmentType.PoliciesInfo, typeof(PoliciesInfoCfgFragment) },
            {ConfigFragmentType.Teams, typeof(PresenceTeamsCfgControl)},
            {ConfigFragmentType.Webex, typeof(PresenceWebexCfgControl)},
            {ConfigFragmentType.DeviceSelector, typeof(DeviceSelectorCfgFragment) },
            {ConfigFragmentType.DeviceStatus, typeof(DeviceStatusCfgFragment) },
            {ConfigFragmentType.Versions, typeof(VersionsCfgFragment) },
            {ConfigFragmentType.Owner, typeof(OwnerCfgFragment) },
            {ConfigFragmentType.PermanentContacts, typeof(PermanentContactsCfgFragment) }
        };

        public IFragment CreateConfigFragment(ConfigFragmentType configElementType)
        {
            var value = FragmentToTypeMap.GetValueOrDefault(configElementType, null);
            if (value == null)
            {
                return null;
            }
            else
            {
                // Activator needs the class to have a constructor that accepts this view as its
                // single argument; otherwise CreateInstance throws MissingMethodException.
                return (IFragment)Activator.CreateInstance(value, this);
            }
        }

        public bool HandleEventBusMessage(IEventBusMessage obj)
        {
            // Reacts only to an add-in rename while an add-in item is selected, and retitles the
            // selected item rather than looking one up by name. An empty new name falls back to
            // the item's translated text. True marks the message as handled and false lets others
            // process it.
            if (obj is CrmAddinNameChangedEventBusMessage m &&
                SelectedItem != null &&
                SelectedItem.IsAddin)
            {
                var item = new { id = SelectedItem.Id, title=m.NewName.IsNullOrEmpty()?SelectedItem.TranslatedDisplayText:m.NewName};
                this.SendFromCSharp("update_sidemenu_item_title", item);
                return true;
            }

            return false;
        }
    }
}
