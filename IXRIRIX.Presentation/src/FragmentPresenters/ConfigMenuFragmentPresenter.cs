/*
 * Builds and drives a configuration menu. The constructor parses a branding JSON string into
 * section and item view models, builds a lookup of fragment elements per item, and reads two
 * configuration blobs from the session. When the view asks for an item's content, fragments and
 * their presenters are created once per section/item key, loaded from the dirty blob and cached.
 * Integration items backed by CRM add-ins get one edit fragment each, and the event bus, add-in
 * manager, delete, move and help handlers keep those menu items current. Saving makes every
 * attached config presenter write into the dirty blob, then merges the differences from the
 * original blob into the session's current configuration.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using IXRIRIX.Common;
using IXRIRIX.Common.Addin;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Branding.Extensions;
using IXRIRIX.Common.Config;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.Utils;
using IXRIRIX.Domain;
using IXRIRIX.Domain.Managers;
using IXRIRIX.Domain.Models;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.FragmentPresenters.Configuration;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.Fragments.Configuration;
using IXRIRIX.Presentation.Misc;
using IXRIRIX.Presentation.Services;
using IXRIRIX.Presentation.Services.EventBusMessages;
using IXRIRIX.Presentation.ViewModels;
using IXRIRIX.Presentation.ViewPresenters;

namespace IXRIRIX.Presentation.FragmentPresenters
{
	public class ConfigMenuFragmentPresenter : FragmentPresenter<IConfigMenuFragment>
	{
		/// <summary>
		/// Section id of the integrations group and the section passed to TryCreateContent for CRM
		/// add-in items, so their cache keys look like "#INTEGRATIONS_&lt;addinId&gt;".
		/// </summary>
		public const string Integrations = "#INTEGRATIONS";

		private readonly UcSession _session;
		private readonly IAddinManager _addinManager;
		private readonly ICrmAddinManager _crmAddinManager;
		private readonly IPresenterFactory _presenterFactory;
		private readonly IEventBusService _eventBusService;
		private readonly IConfigFragmentProvider _configFragmentProvider;
		/// <summary>
		/// Groups are built once in the constructor, and a group whose items are all hidden by
		/// IsItemVisible is dropped.
		/// </summary>
		private readonly ConfigGroupMenuItemViewModel[] _menuItems;
		/// <summary>
		/// Keyed by section id, '_' and item id, the same key that TryCreateContent builds for the
		/// fragment cache.
		/// </summary>
		private readonly Dictionary<string, MenuElement[]> _elements;
		/// <summary>
		/// CRM add-ins that have a menu item in the integrations group. ReloadCrmAddins refills it,
		/// OnCrmAddinCreated appends to it, and FragmentOnMoveItem walks it.
		/// </summary>
		private readonly List<CrmAddinModel> _crmAddins = new List<CrmAddinModel>();
		private ConfigGroupMenuItemViewModel _intergrationsMenuItem;
		/// <summary>
		/// Content already created per key. A cached entry is returned on later requests until
		/// OnDetachFragment clears the cache.
		/// </summary>
		private readonly Dictionary<string, IFragment[]> _fragments = new Dictionary<string, IFragment[]>();
		/// <summary>
		/// Every child presenter created for content. ViewOnSave saves through these, and detach
		/// releases them.
		/// </summary>
		private readonly List<IFragmentPresenter> _fragmentPresenters = new List<IFragmentPresenter>();

		/// <summary>
		/// Config fragment types that TryCreateContent skips when UcEnvironment.IsX is set.
		/// </summary>
		private static readonly ConfigFragmentType[] XForbiddenTypes = new[]
		{
			ConfigFragmentType.Security,
		};

		public ConfigMenuFragmentPresenter(UcSession session, IAddinManager addinManager, ICrmAddinManager crmAddinManager, IPresenterFactory presenterFactory, IEventBusService eventBusService, IViewPresenter parent, IConfigFragmentProvider configFragmentProvider = null)
			: base(parent)
		{
			_session = session;
			_addinManager = addinManager;
			_crmAddinManager = crmAddinManager;
			_presenterFactory = presenterFactory;
			_eventBusService = eventBusService;
			_configFragmentProvider = configFragmentProvider;
			var menuConfig = JsonConvert.DeserializeObject<MenuConfig>(Branding.Current.GetString("ConfigMenuConfigString"));
			_menuItems = menuConfig.Sections
				.Select(s =>
				{
					var icon = Branding.Current.Get<ImageSet>(s.Icon).GetBestToPlatformDensityImage();
					// Item visibility is decided once, here, so a later change in devices does not
					// add or remove the audio item. IsSelected is true where the id equals the
					// configured SelectedMenuItemId.
					var items = s.Items
						.Where(IsItemVisible)
						.Select(z => new ConfigMenuItemViewModel(s.Id, z.Id)
						{
							DisplayText = z.Title,
							IsSelected = menuConfig.SelectedMenuItemId == z.Id,
							Ordinal = z.Ordinal,
							Tag = z
						});
					return new ConfigGroupMenuItemViewModel(s.Id, s.Title, icon, items) { Tag = s };
				})
				.Where(w => w.Items.Any())
				.ToArray();
			// Hidden items are included because this reads the unfiltered sections. Repeating a
			// section/item id pair makes ToDictionary throw.
			_elements = menuConfig.Sections.SelectMany(s => s.Items.Select(z => new {Key = (s.Id + '_' + z.Id), Elements = z.Elements}))
				.ToDictionary(d => d.Key, d => d.Elements.ToArray());

			// Two separate reads: _originalBlob is the baseline for the save diff, and _dirtyBlob
			// receives edits from the child presenters.
			_originalBlob = _session.GetConfigurationBlob();
			_dirtyBlob = _session.GetConfigurationBlob();
		}

		/// <summary>
		/// Only the item with id "#Audio" (any case) is conditional. It shows when at least one SIP
		/// device is loaded, is not restricted, and the branding exclusion list does not contain
		/// the SIP device type. Every other item is visible.
		/// </summary>
		private bool IsItemVisible(MenuItem menuItem)
		{
			if (menuItem.Id.Equals("#Audio", StringComparison.InvariantCultureIgnoreCase))
			{
				return _session.DeviceHub.AllDevices
					.Any(a => a.DeviceType == DeviceType.Sip
					&& a.IsLoaded
					&& !a.LoadInfo.Restricted
					&& !Branding.Other.ExcludeTelephonyDevices.Value.Contains(a.DeviceType));
			}
			return true;
		}

		/// <summary>
		/// Acts only on items whose payload is a CrmAddinModel. It fills the branded help URL
		/// template's %item%, %key% and %lang% placeholders and opens the result in the browser.
		/// </summary>
		private void FragmentOnHelp(object sender, ConfigMenuItemViewModelEventArgs e)
		{
			var addin = e.ViewModel.Payload as CrmAddinModel;
			if (addin == null)
				return;

			// Uses the current UTC date, so the hashed key changes from one UTC day to the next.
			var d = DateTime.Now.ToUniversalTime().ToString("yyyy-MM-dd");
			var item = addin.Type.TypeFullName;
			// Strips a leading "addins." in any case, so "Addins.Foo.Bar" becomes "Foo.Bar".
			if (item.StartsWith("addins.", StringComparison.InvariantCultureIgnoreCase))
				item = item.Remove(0,"addins.".Length);
			var lang = LocalizationUtils.CreateCultureInfo(IXRIRIX.Common.Localization.Translator.Default.ResolvedLanguage);
			// The key is the SHA-256 string of "<date>:<item>", using the stripped item name.
			var k = HashUtils.Sha256String(d + ":" + item);
			var url = Branding.Current.GetString("CrmHelpUrlString")
				.ReplaceAll(new Dictionary<string, string>
				{
					{"%item%", HttpUtility.UrlEncode(item)},
					{"%key%", HttpUtility.UrlEncode(k)},
					{"%lang%", lang.TwoLetterISOLanguageName.ToLower()}
				}, null);

			Platform.Current.OpenUrlInBrowser(url);
		}

		/// <summary>
		/// Content is first requested for every listed add-in so each has an edit presenter. Cached
		/// keys come back without rebuilding. The edit view models are then sorted by Priority, and
		/// the moved one swaps with the neighbour Direction steps away. Finally all priorities and
		/// menu ordinals are renumbered 0..n-1.
		/// </summary>
		private async void FragmentOnMoveItem(object sender, MoveConfigMenuItemViewModelEventArgs e)
		{
			foreach (var crmAddinInfo in _crmAddins)
			{
				await this.TryCreateContent(Integrations, crmAddinInfo.AddinId, crmAddinInfo);
			}
			var crmAddins = _fragmentPresenters.OfType<EditCrmAddinFragmentPresenter>().Select(s => s.ViewModel).OrderBy(o => o.Priority).ToList();
			var curIndex = crmAddins.FindIndex(f => f.AddinModel.AddinId == e.ViewModel.Payload.Cast<CrmAddinModel>().AddinId);
			var curItem = crmAddins[curIndex];
			// Clamped to the list bounds. With 3 add-ins, moving the last one (index 2) by +1
			// gives 3, which clamps to 2, so the item swaps with itself and nothing changes.
			var newIndex = curIndex + e.Direction;

			if (newIndex < 0)
				newIndex = 0;
			else if (newIndex >= crmAddins.Count)
				newIndex = crmAddins.Count - 1;

			var newItem = crmAddins[newIndex];
			crmAddins[newIndex] = curItem;
			crmAddins[curIndex] = newItem;

			// Menu item view models keyed by id, which matches the add-in id, so each renumbered
			// priority can be copied into the matching item's Ordinal before the group is
			// re-sorted.
			var integrationsViewModels = IntegrationsMenuItem?.Items.ToDictionary(d => d.Id);
			for (var i = 0; i < crmAddins.Count; i++)
			{
				var addinModelViewModel = crmAddins[i];
				addinModelViewModel.Priority = i;
				var viewModel = integrationsViewModels?.GetValueOrDefault(addinModelViewModel.AddinModel.AddinId);
				if (viewModel != null)
					viewModel.Ordinal = i;
			}
			IntegrationsMenuItem?.Items.SortAll();
		}

		/// <summary>
		/// Handles two message types and marks them Handled. A new add-in gets a menu item and is
		/// selected, and a rename updates that item's text.
		/// </summary>
		private void EventBusServiceOnEventPosted(object sender, EventPostedEventArgs e)
		{
			if (e.Message is CrmNewAddinCreatedEventBusMessage c)
			{
				OnCrmAddinCreated(c.Addin, true);
				e.Handled = true;
			}
			else if (e.Message is CrmAddinNameChangedEventBusMessage v)
			{
				OnCrmAddinNameChanged(v.Addin, v.NewName);
				e.Handled = true;
			}
		}

		/// <summary>
		/// ReloadCrmAddins runs before MenuItems is assigned, so the integrations group already
		/// holds the add-in items when the fragment receives the array. It runs once more after the
		/// first item is selected.
		/// </summary>
		protected override void OnAttachFragment()
		{
			base.OnAttachFragment();
			_eventBusService.EventPosted += EventBusServiceOnEventPosted;
			_crmAddinManager.LoadedAddinsChanged += CrmAddinManagerOnLoadedAddinsChanged;

			Fragment.MenuItemClicked += OnItemClicked; ;
			Fragment.ContentWanted += OnContentWanted;

			ReloadCrmAddins();
			Fragment.MenuItems = _menuItems;
			Fragment.Save += ViewOnSave;
			Fragment.Delete += ViewOnDelete;
			Fragment.Help += FragmentOnHelp;
			Fragment.MoveItem += FragmentOnMoveItem;

			SelectOne();
			ReloadCrmAddins();
		}

		/// <summary>
		/// Rebuilds the integration items through the base OnFragment helper whenever the add-in
		/// manager reports a change in loaded add-ins.
		/// </summary>
		private void CrmAddinManagerOnLoadedAddinsChanged(object sender, System.EventArgs e)
		{
			OnFragment(f => ReloadCrmAddins());
		}

		/// <summary>
		/// Mirrors OnAttachFragment's subscriptions. Several presenters can share one fragment, so
		/// fragments are collected into a set. Each is detached and, if disposable, disposed only
		/// once, after all presenters have dropped it. Clearing both caches makes the next attach
		/// create content again.
		/// </summary>
		protected override void OnDetachFragment()
		{
			base.OnDetachFragment();
			_eventBusService.EventPosted -= EventBusServiceOnEventPosted;
			_crmAddinManager.LoadedAddinsChanged -= CrmAddinManagerOnLoadedAddinsChanged;

			Fragment.MenuItemClicked -= OnItemClicked; ;
			Fragment.ContentWanted -= OnContentWanted;

			Fragment.Save -= ViewOnSave;
			Fragment.Help -= FragmentOnHelp;
			Fragment.MoveItem -= FragmentOnMoveItem;
			Fragment.Delete -= ViewOnDelete;

			var fragments = new HashSet<IFragment>();
			foreach (var x in _fragmentPresenters
				.Where(w => w.Fragment != null))
			{
				fragments.Add(x.Fragment);
				x.Fragment = null;
			}

			foreach (var fragment in fragments
				.Where(w => w != null))
			{
				fragment.Detached();
				(fragment as IDisposable)?.Dispose();
			}
			_fragmentPresenters.Clear();
			_fragments.Clear();
		}

		/// <summary>
		/// With no argument, this selects the first item of the first group. Every other item is
		/// deselected, so passing a view model that is not in the menu leaves nothing selected.
		/// </summary>
		private void SelectOne(ConfigMenuItemViewModel viewModel = null)
		{
			if (viewModel is null)
				viewModel = _menuItems.SelectMany(s => s.Items).First();
			foreach (var i in _menuItems.SelectMany(s => s.Items))
			{
				i.IsSelected = i == viewModel;
			}
		}

		private void OnItemClicked(object sender, ConfigMenuItemViewModelEventArgs e)
		{
			SelectOne(e.ViewModel);
		}

		/// <summary>
		/// Content is built once per "section_id" key. Items with configured elements get one
		/// fragment per element that passes the filters. Integration items get a single CRM edit
		/// fragment. Each fragment's presenters come from the presenter factory, are loaded from
		/// the dirty blob, and are tracked in _fragmentPresenters.
		/// </summary>
		private async Task<IFragment[]> TryCreateContent(string section, string id, object payload)
		{
			IFragment[] result = null;
			var key = section + "_" + id;
			if (_fragments.TryGetValue(key, out var w))
			{
				return w;
			}
			if (_elements.TryGetValue(key, out var items) && items != null)
			{
				// All other
				var fragments = new List<IFragment>();
				// The disabled set is case-insensitive and mixes fragment type names with add-in
				// ids, so either can be matched by the check below.
				var disabled = Branding.Current.TryGetStringArray("ConfigDisabledFragmentsStringArray")
					.ToSet(StringComparer.OrdinalIgnoreCase);
				Branding.General.GetDisabledAddins().ForEach(f => disabled.Add(f));
				Branding.General.GetDisabledFragmentTypes().ForEach(f => disabled.Add(f.ToString()));
				// The initial configuration blob is used only to check whether an add-in element
				// has an entry in it.
				var blob = _session.GetInitialConfigurationBlob();
				// Records the type of the last element that actually produced a fragment.
				var prevCfgType = ConfigFragmentType.None;
				foreach (var item in items)
				{
					if (UcEnvironment.IsX && XForbiddenTypes.Contains(item.Type))
						continue;
					if (item.Type == ConfigFragmentType.None)
					{
						IXRIRIX.Common.Logging.Logger.Debug($"There's an unsupported element in the menu: {item.StringType}");
						continue;
					}
					// Consecutive Api elements collapse into one. For Api, Api, Addin, only the
					// first Api is built, because a skipped element leaves prevCfgType unchanged.
					if (item.Type == ConfigFragmentType.Api && prevCfgType == ConfigFragmentType.Api)
						continue;
					if (item.Type == ConfigFragmentType.Addin && !blob.Addins.ContainsKey(item.AddinId))
						continue;
					if (disabled.Contains(item.Type.ToString()) || disabled.Contains(item.AddinId))
						continue;
					IAddin addin = null;
					if (item.Type == ConfigFragmentType.Addin)
					{
						addin = _addinManager.FindAddinById(item.AddinId);
						if (addin == null)
							continue;
					}

					// An injected provider takes precedence over the one the fragment exposes. A
					// null result skips the element.
					var fragment = (_configFragmentProvider ?? Fragment.ConfigFragmentProvider).CreateConfigFragment(item.Type);
					if (fragment == null)
						continue;
					// The factory can return several presenters for one fragment type, and all of
					// them share this fragment instance.
					var fragmentPresenters = _presenterFactory.CreateFragmentPresenters(Parent, fragment.GetType());
					_fragmentPresenters.AddRange(fragmentPresenters);
					foreach (var fragmentPresenter in fragmentPresenters)
					{
						if (item.Type == ConfigFragmentType.Addin)
						{
							// For Addin elements, each created presenter must be an
							// AddinCfgFragmentPresenter, or this cast throws.
							var addinCfgFragmentPresenter = ((AddinCfgFragmentPresenter) fragmentPresenter);
							addinCfgFragmentPresenter.Addin = addin;
						}

						fragmentPresenter.Fragment = fragment;

						if (fragmentPresenter is ICfgFragmentPresenter p)
						{
							// Loads from _dirtyBlob, the same object ViewOnSave later asks every
							// presenter to write into.
							await p.LoadFrom(_dirtyBlob);
						}
					}
					// Attached is called only after every presenter has its fragment and has
					// finished loading.
					fragment.Attached();
					fragments.Add(fragment);
					prevCfgType = item.Type;
				}
				// Cached even when empty. When neither branch builds anything, the result stays
				// null and nothing is cached, so the next request tries again.
				result = fragments.ToArray();
				_fragments[key] = result;
			}
			else
			{
				// The integration path runs only when the section is Integrations and the payload
				// is a CrmAddinModel. A Crms fragment that does not implement
				// IEditCrmAddinCfgFragment makes the cast throw.
				CrmAddinModel crmAddin = null;
				if (section == Integrations)
				{
					crmAddin = payload as CrmAddinModel;
				}
				if (crmAddin != null)
				{
					// Integration fragment
					var fragment = (IEditCrmAddinCfgFragment) (_configFragmentProvider ?? Fragment.ConfigFragmentProvider).CreateConfigFragment(ConfigFragmentType.Crms);
					if (fragment != null)
					{
						var fragmentPresenters = _presenterFactory.CreateFragmentPresenters(Parent, fragment.GetType());
						_fragmentPresenters.AddRange(fragmentPresenters);
						foreach (var fragmentPresenter in fragmentPresenters)
						{
							if (fragmentPresenter is EditCrmAddinFragmentPresenter editCrmAddinFragmentPresenter)
							{
								editCrmAddinFragmentPresenter.Addin = crmAddin;
								fragmentPresenter.Fragment = fragment;
								if (fragmentPresenter is ICfgFragmentPresenter p)
									await p.LoadFrom(_dirtyBlob);
							}
							else if (fragmentPresenter is ICfgFragmentPresenter cfgFragmentPresenter)
							{
								fragmentPresenter.Fragment = fragment;
								await cfgFragmentPresenter.LoadFrom(_dirtyBlob);
							}
							else
							{
								fragmentPresenter.Fragment = fragment;
							}
						}
						result = new IFragment[] { fragment };
						_fragments[key] = result;
						fragment.Attached();
					}
				}
			}
			return result;
		}

		private Task<IFragment[]> TryCreateContent(ConfigMenuItemViewModel vm)
		{
			return TryCreateContent(vm.SectionId, vm.Id, vm.Payload);
		}

		/// <summary>
		/// If InvokeStarting declines, the method returns before anything is created or reported.
		/// Otherwise the finally block reports completion through OnFragment on both paths:
		/// fragments with a null exception on success, or null fragments with the logged exception
		/// on failure.
		/// </summary>
		private async void OnContentWanted(object sender, FragmentsConfigMenuItemViewModelEventArgs e)
		{
			if (!await e.InvokeStarting())
				return;
			System.Exception ex = null;
			IFragment[] frs = null;
			try
			{
				var fragments = await TryCreateContent(e.ViewModel).ConfigureAwait(false);
				frs = fragments;
			}
			catch (System.Exception exx)
			{
				Logger.Exception(exx);
				ex = exx;
			}
			finally
			{
				OnFragment(f => e.InvokeCompleted(frs, ex));
			}
		}

		// === Интеграции ===

		private void ReloadCrmAddins()
		{
			// Rebuilds the integration items from the dirty blob inside BeginUpdate/EndUpdate,
			// after removing only items flagged IsAddin. A loaded add-in is used as-is. Otherwise
			// a model is built from the blob entry, and entries whose type info is unknown are
			// skipped.
			_crmAddins.Clear();
			var integrations = IntegrationsMenuItem?.Items;
			integrations?.BeginUpdate();

			if (integrations is null)
			{
				
			}
			else
			{
				integrations.RemoveWhere(w => w.IsAddin);
			}
			foreach (var p in _dirtyBlob.CrmAddins)
			{
				var crmAddin = _crmAddinManager.FindAddinById(p.Key);
				if (crmAddin is null)
				{
					var info = _crmAddinManager.GetCrmAddinInfo(p.Value.CrmAddinTypeId);
					if (info == null) continue;
					crmAddin = CrmAddinModel.FromBlob(info, p.Value, p.Key, null, CrmAddinPersistence.PersistentNormal);
				}
				// Only persistent add-ins get menu items. Models built from the blob above are
				// PersistentNormal, so they are always added.
				if (crmAddin.Persistence == CrmAddinPersistence.PersistentNormal || crmAddin.Persistence == CrmAddinPersistence.PersistentDynamic)
					OnCrmAddinCreated(crmAddin, false);
			}

			integrations?.EndUpdate();
		}

		/// <summary>
		/// Caches the first group whose id is Integrations. While no such group exists the field
		/// stays null, and the lookup repeats on each access.
		/// </summary>
		private ConfigGroupMenuItemViewModel IntegrationsMenuItem => _intergrationsMenuItem ?? (_intergrationsMenuItem = _menuItems.FirstOrDefault(f => f.Id == Integrations));

		private void OnCrmAddinNameChanged(CrmAddinModel addin, string newName)
		{
			var viewModel = IntegrationsMenuItem?.Items.FirstOrDefault(f => f.Id == addin.AddinId);
			if (viewModel == null)
				return;
			viewModel.DisplayText = newName;
		}

		/// <summary>
		/// Creates a menu item from the add-in's name, priority and error, and appends it to the
		/// integrations group if that group exists. The add-in is recorded in _crmAddins either
		/// way, and the new item is selected when requested.
		/// </summary>
		private void OnCrmAddinCreated(CrmAddinModel addin, bool select)
		{
			var item = new ConfigMenuItemViewModel(Integrations, addin.AddinId, addin.Persistence != CrmAddinPersistence.PersistentDynamic, true)
			{
				DisplayText = addin.Name,
				Payload = addin,
				Ordinal = addin.Priority,
				Error = addin.Error
			};
			_crmAddins.Add(addin);
			var integrations = IntegrationsMenuItem;
			if (integrations == null)
			{

			}
			else
			{
				integrations.Items.Add(item);
			}
			if (select)
			{
				SelectOne(item);
			}
		}

		/// <summary>
		/// Non-CRM items raise NotSupportedException, which is reported through InvokeCompleted.
		/// The add-in's edit presenters are released and its menu item is removed. The add-in
		/// leaves only the dirty blob, so the session sees the deletion at the next save.
		/// </summary>
		private async void ViewOnDelete(object sender, ConfigMenuItemViewModelEventArgs e)
		{
			Exception ex = null;
			var addin = e.ViewModel.Payload as CrmAddinModel;
			try
			{
				if (!await e.InvokeStarting().ConfigureAwait(true))
				{
					return;
				}
				if (addin == null)
					throw new NotSupportedException(e.ViewModel.DisplayText);

				var fp = _fragmentPresenters.Where(w => w is EditCrmAddinFragmentPresenter f && f.Addin == addin).ToArray();
				foreach (var fragmentPresenter in fp)
				{
					_fragmentPresenters.Remove(fragmentPresenter);
					fragmentPresenter.Fragment = null;
				}

				var integrations = _menuItems.FirstOrDefault(f => f.Id == Integrations);
				if (integrations != null)
				{
					var i = integrations.Items.FindIndex(f => f == e.ViewModel);
					if (i >= 0)
					{
						integrations.Items.RemoveAt(i);
						// The previous neighbour is selected. Removing index 2 selects index 1,
						// and removing index 0 selects the new first item. If the group becomes
						// empty, SelectOne(null) falls back to the first item of the whole menu.
						var vm = i-1 >= 0 ? integrations.Items[i-1] : integrations.Items.FirstOrDefault();
						SelectOne(vm);
					}
					else
					{
						SelectOne();
					}
				}

				_dirtyBlob.CrmAddins.Remove(addin.AddinId);
			}
			catch (Exception exc)
			{
				ex = exc;
			}
			finally
			{
				OnFragment(fr =>
				{
					e.InvokeCompleted(ex);
				});
			}
		}
		private readonly ConfigurationBlob _dirtyBlob;
		private ConfigurationBlob _originalBlob;

		/// <summary>
		/// Each of six blob collections is split by Diff into two out results. The first results go
		/// into `updated` and the second into `append`, and MergeWith applies both to a blob
		/// freshly read from the session. That merged blob, not the dirty one, is passed to
		/// UpdateConfiguration.
		/// </summary>
		private Task DoSave()
		{

			_originalBlob.Items.Diff(_dirtyBlob.Items, out var _originalBlobItemsMinusDirty, out var dirtyBlobMinusOriginalBlobItems);
			_originalBlob.EndpointsNames.Diff(_dirtyBlob.EndpointsNames, out var originalEndpointsNamesMinusDirty, out var dirtyEndpointsNamesMinusOriginal);
			_originalBlob.Addins.Diff(_dirtyBlob.Addins, out var originalAddinBlobMinusDirty, out var dirtyAddinBlobMinusOriginal);
			_originalBlob.CrmAddins.Diff(_dirtyBlob.CrmAddins, out var originalCrmAddinsMinusDirty, out var dirtyCrmAddinsMinusOriginal);
			_originalBlob.DisabledEndpoints.Diff(_dirtyBlob.DisabledEndpoints, out var originalDisabledEndpointMinusDirty, out var dirtyDisabledEndpointMinusOriginal);
			_originalBlob.DisabledRelatedRecordTypes.Diff(_dirtyBlob.DisabledRelatedRecordTypes, out var originalDisabledRelatedRecordTypesMinusDirty, out var dirtyDisabledRelatedRecordTypesMinusOriginal);


			var updated = new ConfigurationBlob()
			{
				Items = _originalBlobItemsMinusDirty,
				EndpointsNames = originalEndpointsNamesMinusDirty,
				Addins = originalAddinBlobMinusDirty,
				CrmAddins = originalCrmAddinsMinusDirty,
				DisabledEndpoints = originalDisabledEndpointMinusDirty,
				DisabledRelatedRecordTypes = originalDisabledRelatedRecordTypesMinusDirty,
			};
			var append = new ConfigurationBlob()
			{
				Items = dirtyBlobMinusOriginalBlobItems,
				EndpointsNames = dirtyEndpointsNamesMinusOriginal,
				Addins = dirtyAddinBlobMinusOriginal,
				CrmAddins = dirtyCrmAddinsMinusOriginal,
				DisabledEndpoints = dirtyDisabledEndpointMinusOriginal,
				DisabledRelatedRecordTypes = dirtyDisabledRelatedRecordTypesMinusOriginal,
			};
			var blob = _session.GetConfigurationBlob();
			blob.MergeWith(updated, append);

			return _session.UpdateConfiguration(blob, true);
		}

		/// <summary>
		/// A presenter whose SaveTo throws is logged and skipped, so the remaining presenters still
		/// save. Afterwards the original blob is re-read so the next save diffs against what was
		/// just stored. Failures from InvokeStarting or DoSave reach InvokeCompleted.
		/// </summary>
		private async void ViewOnSave(object sender, AsyncEventArgs e)
		{
			Exception ex = null;
			try
			{
				if (!await e.InvokeStarting().ConfigureAwait(true))
				{
					return;
				}

				foreach (var fragmentPresenter in _fragmentPresenters
					.OfType<ICfgFragmentPresenter>()
					.Where(w => w.Fragment != null))
				{
					try
					{
						await fragmentPresenter.SaveTo(_dirtyBlob);
					}
					catch (System.Exception exc)
					{
						Logger.Exception(exc);
					}
				}

				await DoSave();
				_originalBlob = _session.GetConfigurationBlob();
			}
			catch (Exception exc)
			{
				ex = exc;
			}
			finally
			{
				OnFragment(f => e.InvokeCompleted(ex));
			}
		}

		// ReSharper disable UnusedAutoPropertyAccessor.Local
		public class MenuConfig
		{
			[JsonProperty("SelectedMenuItemId")]
			public string SelectedMenuItemId { get; set; }

			[JsonProperty("Sections")]
			public MenuSection[] Sections { get; set; }
		}

		public class MenuSection
		{
			[JsonProperty("Id")]
			public string Id { get; set; }

			[JsonProperty("Title")]
			public string Title { get; set; }

			[JsonProperty("Icon")]
			public string Icon { get; set; }

			/// <summary>
			/// Defaults to true when the JSON omits the property.
			/// </summary>
			[JsonProperty("IsExpanded")]
			public bool IsExpanded { get; set; } = true;

			[JsonProperty("Items")]
			public MenuItem[] Items { get; set; }
		}

		public class MenuItem
		{
			[JsonProperty("Id")]
			public string Id { get; set; }

			[JsonProperty("Title")]
			public string Title { get; set; }

			[JsonProperty("Ordinal")]
			public int Ordinal { get; set; }

			[JsonProperty("Elements")]
			public List<MenuElement> Elements { get; set; }
		}

		public class MenuElement
		{
			/// <summary>
			/// The JSON "Type" value is kept as a raw string so that unsupported values can still
			/// be logged.
			/// </summary>
			[JsonProperty("Type")]
			public string StringType { get; set; }

			[JsonIgnore]
			public ConfigFragmentType Type
			{
				get
				{
					// Parsing ignores case, so "security" gives Security. A null or unknown value
					// yields None, which TryCreateContent logs and skips.
					if (Enum.TryParse<ConfigFragmentType>(StringType, true, out var p)) return p;
					return ConfigFragmentType.None;
				}
			}

			/// <summary>
			/// Has no JsonProperty attribute, so Json.NET matches it by property name. It is read
			/// only for Addin elements and for the disabled check.
			/// </summary>
			public string AddinId { get; set; }
		}
	}
}
