/*
 * Hosts the resizable, frameless presence window, built from an HTML resource and two fragments:
 * an app-capabilities fragment and a presence list. The owner contact's photo, initials and name
 * are pushed to the page as "load_user" data. A full set is sent when the owner is assigned or
 * capabilities change, and a single-property update when the owner raises PropertyChanged. The
 * window is centred once during construction, and the presenter receives the view after content
 * loads and branding and translation are applied.
 */
using MyWebWindow;
using MyWebWindow.Extensions;
using MyWebWindow.Native;
using System;
using System.Collections.Generic;
using System.Drawing;
using IXRIRIX.Common;
using IXRIRIX.Common.Controls;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Graphics.Primitives;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.Controls;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.X.Fragments;
using IXRIRIX.Presentation.X.Misc;
using IXRIRIX.Presentation.ViewModels;
using System.Linq.Expressions;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Common.Misc;
using static IXRIRIX.Common.X.X;
using IXRIRIX.Presentation.Misc;

namespace IXRIRIX.Presentation.X.Views
{
	[ViewBehaviour(ViewCreationMethod.OnlyOne, Restorable=true)]
	public partial class PresenceView : BaseTranslatableView, IOwnerContactFragment
	{
		/// <summary>
		/// Maps owner properties to page keys: Photo to "avatar" as a data URI (null if no photo),
		/// Initials to "initials" and Name to "line1".
		/// </summary>
		private static readonly PartialUpdater<OwnerContactViewModel, Dictionary<string, object>, PresenceView> OwnerPartialUpdater =
			new PartialUpdater<OwnerContactViewModel, Dictionary<string, object>, PresenceView>(null, ShouldUpdateOwner)
				.With(w => w.Photo, (vm, res) => res["avatar"] = vm.Photo?.ToDataUri())
				.With(w => w.Initials, (vm, res) => res["initials"] = vm.Initials)
				.With(w => w.Name, (vm, res) => res["line1"] = vm.Name);

		private readonly SimpleAppCapsFragment _appCapsFragment;
		private AdvancedPresenceListFragment _advancedPresenceListFragment;
		private OwnerContactViewModel _owner;

		protected static NativeWindowConfiguration CreateConfiguration()
		{
			var config = new NativeWindowConfiguration();

			config.Resizable = true;
			config.Title = Title.Translate();
			// Default size 510×450 and minimum 320×320, both scaled for display DPI.
			config.Size = new Size(510, 450).ScalingAware();
			config.MinSize = new Size(320, 320).ScalingAware();
			config.Frameless = true;
			config.Icon = new RawImage(Branding.Current.GetByteArray("PresenceWindowIconImage")).ToBufferImage();

			return config;
		}

		public PresenceView(IViewPresenter presenter, INativeWebWindow nativeWebWindow)
			: base(nativeWebWindow)
		{
			_appCapsFragment = new SimpleAppCapsFragment();
			_presenter = presenter;

			Initialize();
		}

		private void Initialize()
		{
			// The list fragment shows its own buttons only on Mac.
			_advancedPresenceListFragment = new AdvancedPresenceListFragment(this) { ShowButtons = Platform.Current.Kind == RuntimePlatformKind.Mac };

			// Any capability change re-sends the whole owner record.
			_appCapsFragment.CapsChanged += (sender, args) => UpdateOwner();

			LoadHtmlFromResource("PresenceWindow.PresenceWindow.html");

			ApplyCenterLocationOnce();
		}

		public override IEnumerable<IFragment> Fragments => new IFragment[]
		{
			_appCapsFragment,
			_advancedPresenceListFragment
		};

		protected override void OnLocationChanged()
		{
			base.OnLocationChanged();
			// A context menu left open would stay at the old position when the window moves, so it
			// is hidden.
			NativeWebWindow.HideContextMenu();
		}

		protected override void OnContentLoaded(JavaScriptEventEventArgs e)
		{
			base.OnContentLoaded(e);
			this.ApplyBranding();
			_advancedPresenceListFragment.ApplyBranding();
			// Only the #chrome element drags the window.
			SetDraggable("#chrome");
			Translate();
			_presenter.View = this;
		}

		protected void SetPinned(bool pinned = true)
		{
			this.SendFromCSharp("load_config", new { pinned = pinned });
		}

		[Callback("pin")]
		protected virtual void OnPin(EventData e)
		{

		}

		[Callback("close")]
		protected void OnClose(EventData e)
		{
			Close();
		}

		[Callback("minimize")]
		protected void OnMinimize(EventData e)
		{
			NativeWebWindow.Minimize();
		}

		public bool CanReadAvail => _appCapsFragment[AppCap.UcPresenceReadAvail];

		private void UpdateOwner(string propertyName = null)
		{
			// With no owner assigned nothing is sent, so clearing the owner leaves the last user
			// data on the page.
			if (_owner == null) return;

			// A null or empty property name passes null, requesting all mapped properties;
			// otherwise only that name is passed, e.g. a "Name" change asks just for line1.
			var res = OwnerPartialUpdater.CreateObject(_owner, propertyName.IsNullOrEmpty() ? null : new[] { propertyName }, this);
			this.SendFromCSharp("load_user", res);
		}

		public IThumbnailImageProfileProvider ThumbnailImageProfileProvider => null;

		public event EventHandler<ChangeAvatarEventArgs> ChangeAvatar;

		public OwnerContactViewModel OwnerContact
		{
			set 
			{
				// Unsubscribing the previous owner stops its changes from reaching this view after
				// replacement.
				if(_owner != null)
				{
					_owner.PropertyChanged -= OwnerOnPropertyChanged;
				}

				_owner = value;
				// The first send is a full update, before subscribing to later per-property
				// changes.
				UpdateOwner();

				if (_owner != null)
				{
					_owner.PropertyChanged += OwnerOnPropertyChanged;
				}
			}
		}

		private void OwnerOnPropertyChanged(object sender, global::System.ComponentModel.PropertyChangedEventArgs e) => UpdateOwner(e.PropertyName);

		public IHookStateThumbnailImageProfileProvider HookStateThumbnailImageProfileProvider => null;
	}
}
