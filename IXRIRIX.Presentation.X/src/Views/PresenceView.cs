/*
 * Shows the owner's presence in a frameless web-page window that hosts an app-capability fragment
 * and an advanced presence list fragment. The owner's avatar, initials and name are pushed to the
 * page under the keys avatar, initials and line1 by a shared PartialUpdater, either all at once or
 * for the one property that changed. A capability change also resends the owner. After the page
 * loads, the view and list fragment are branded and translated, and the presenter then receives
 * the view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq.Expressions;
using MyWebWindow;
using MyWebWindow.Extensions;
using MyWebWindow.Native;
using IXRIRIX.Common;
using IXRIRIX.Common.Annotations;
using JetBrains.Annotations;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.Misc;
using IXRIRIX.Presentation.Models;
using IXRIRIX.Presentation.ViewModels;
using IXRIRIX.Presentation.X.Fragments;
using ChangeAvatarEventArgs = IXRIRIX.Presentation.EventArgs.ChangeAvatarEventArgs;
using Platform = IXRIRIX.Common.Platform.Platform;

#nullable enable

namespace IXRIRIX.Presentation.X.Views {
	[ViewBehaviour(ViewCreationMethod.SingleOfAType, Restorable = true)]
	public partial class PresenceView : BaseTranslatableView, IOwnerContactFragment {
		private readonly IViewPresenter _presenter;

		private const string Title = "Presence";

		protected static NativeWindowConfiguration CreateConfiguration() => new() {
			Resizable = true,
			Title = Title.Translate(),
			Size = new Size(510, 450).ScalingAware(),
			MinSize = new Size(320, 320).ScalingAware(),
			Frameless = true,
			Icon = new RawImage(Branding.Current.GetByteArray("PresenceWindowIconImage")).ToBufferImage()
		};

		#region Fragments

		private AdvancedPresenceListFragment? _advancedPresenceListFragment;

		private readonly SimpleAppCapsFragment _appCapsFragment = new();

		/// <summary>
		/// Static and shared by all instances; each With maps one view-model property to one key of
		/// the dictionary sent as load_user.
		/// </summary>
		private static readonly PartialUpdater<OwnerContactViewModel, Dictionary<string, object>, PresenceView>? OwnerPartialUpdater =
			new PartialUpdater<OwnerContactViewModel, Dictionary<string, object>, PresenceView>(null, null)
				.With(w => w.Photo, (vm, res) => res["avatar"] = vm.Photo?.ToDataUri())
				.With(w => w.Initials, (vm, res) => res["initials"] = vm.Initials)
				.With(w => w.Name, (vm, res) => res["line1"] = vm.Name);

		#endregion

		public PresenceView(IViewPresenter presenter, INativeWebWindow nativeWebWindow) : base(nativeWebWindow) {
			_presenter = presenter;

			Initialize();
		}

		public PresenceView(IViewPresenter presenter) : base(CreateConfiguration()) {
			_presenter = presenter;

			Initialize();
		}

		private void Initialize() {
			// Both constructors go through Initialize, so Fragments can assume this is set; its
			// buttons show only on Windows.
			_advancedPresenceListFragment = new AdvancedPresenceListFragment(this) {
				ShowButtons = Platform.Current.Kind == RuntimePlatformKind.Windows
			};

			_appCapsFragment.CapsChanged += (sender, args) => UpdateOwner();

			LoadHtmlFromResource("PresenceWindow.PresenceWindow.html");
			ApplyCenterLocationOnce();
		}

		/// <summary>
		/// A new array is built on every read.
		/// </summary>
		public override IEnumerable<IFragment> Fragments => new IFragment[] {
			_appCapsFragment,
			_advancedPresenceListFragment!
		};

		protected override void OnLocationChanged() {
			base.OnLocationChanged();
			// A context menu left open would otherwise stay behind when the window moves.
			NativeWebWindow.HideContextMenu();
		}

		protected override void OnLoaded(JavaScriptEventEventArgs e) {
			base.OnLoaded(e);
			this.ApplyBranding();
			_advancedPresenceListFragment!.ApplyBranding();
			SetDraggable("#chrome");
			SetDraggable("#chrome div");
			Translate();
			_presenter.View = this;
		}

		protected void SetPinned(bool pinned = true) {
			// Pinned defaults to true when no argument is given.
			this.SendFromCSharp("load_config", new { Pinned = pinned });
		}

		[Callback("pin")]
		protected virtual void OnPin(EventData e) {}

		[Callback("close")]
		protected void OnClose(EventData e) {
			Close();
		}

		[Callback("minimize")]
		protected void OnMinimize(EventData e) {
			NativeWebWindow.Minimize();
		}

		#region ISimpleAppCaps

		/// <summary>
		/// True when the capability fragment reports UC_MOBILE_AVAIL_READ.
		/// </summary>
		public bool CanReadAvail => _appCapsFragment[AppCap.UC_MOBILE_AVAIL_READ];

		#endregion

		public event EventHandler<ChangeAvatarEventArgs>? ChangeAvatar;

		[CanBeNull]
		public OwnerContactViewModel OwnerContact {
			set {
				// The previous owner is unsubscribed before the new one is stored, and the new one
				// is sent in full before its events are hooked.
				if (_owner != null) {
					_owner.PropertyChanged -= OwnerOnPropertyChanged;
				}

				_owner = value;
				UpdateOwner();

				if (_owner != null) {
					_owner.PropertyChanged += OwnerOnPropertyChanged;
				}
			}
		}

		private OwnerContactViewModel? _owner;

		private void UpdateOwner(string? propertyName = null) {
			// With no owner, nothing is sent to the page.
			if (_owner == null) {
				return;
			}

			// A named change is passed as a one-element array; an empty or missing name passes
			// null instead.
			var res = OwnerPartialUpdater!.CreateObject(_owner, propertyName.IsNullOrEmpty() ? null : new[] { propertyName }, this);
			this.SendFromCSharp("load_user", res);
		}

		public IThumbnailImageProfileProvider? ThumbnailImageProfileProvider => null;

		private void OwnerOnPropertyChanged(object? sender, PropertyChangedEventArgs e) {
			UpdateOwner(e.PropertyName);
		}

		public RawImage? FastLoginQrCode { get; set; }

		public IHookStateThumbnailImageProfileProvider? HookStateThumbnailImageProfileProvider => null;
	}
}
