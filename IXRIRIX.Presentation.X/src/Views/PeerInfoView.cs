/*
 * Shows one peer's details in a web-page window and keeps that page in step with the peer's view
 * models. Setting Peer subscribes to the peer and to each info entry it creates, and every change
 * is pushed to the page as a named message. The page calls back through the Callback methods for
 * window buttons, info actions and the favourite toggle, which raise this view's events. Each new
 * window opens offset from the working-area corner, and a static last location shifts it further
 * so it does not sit on the previous one. The presenter receives the view only after the page has
 * loaded and branding was sent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using MyWebWindow;
using MyWebWindow.Extensions;
using MyWebWindow.Native;
using IXRIRIX.Common;
using IXRIRIX.Common.Annotations;
using JetBrains.Annotations;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Graphics.Default.Extensions;
using IXRIRIX.Common.Graphics.Extensions;
using IXRIRIX.Common.Graphics.Primitives;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.X;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Common.X.Utils;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.Misc;
using IXRIRIX.Presentation.Models;
using IXRIRIX.Presentation.ViewModels;
using Platform = IXRIRIX.Common.Platform.Platform;

#nullable enable

namespace IXRIRIX.Presentation.X.Views {
	[ViewBehaviour(ViewCreationMethod.SingleOfAState, Restorable = true)]
	public class PeerInfoView : BaseView, IPeerInfoFragment, ICommonActionsFragment, IFavouritesAddRemoveFragment, IHookStateThumbnailImageProfileProvider, ViewModelWithLifecycle.IOwner {
		/// <summary>
		/// Static, so every PeerInfoView shares it; each move of any of these windows overwrites
		/// it, and CalcLocation reads it to stagger the next window.
		/// </summary>
		private static Point? _lastLocation;
		private readonly IViewPresenter _presenter;
		private PeerHubModelViewModel _peer = null!; // will be set later
		private IList<PeerInfoViewModel>? _infos;

		/// <summary>
		/// Size and MinSize read the same branding key, so the window opens at its minimum size; it
		/// is frameless only on Windows.
		/// </summary>
		protected static NativeWindowConfiguration CreateConfiguration() => new() {
			ControlBox = true,
			Maximizable = false,
			Minimizable = true,
			Resizable = true,
			Frameless = Platform.Current.Kind == RuntimePlatformKind.Windows,
			ShowInTaskbar = true,
			CloseOnEscape = true,
			TopMost = false,

			Title = string.Empty,
			Size = Branding.Current.Get<UcSizeF>("PeerInfoWindowMinSize").ToSize().ScalingAware(),
			MinSize = Branding.Current.Get<UcSizeF>("PeerInfoWindowMinSize").ToSize().ScalingAware(),
			Icon = RawImage.FromBranding("PeerInfoWindowIconImage").ToBufferImage(),
		};

		public PeerInfoView([NotNull] IViewPresenter presenter, INativeWebWindow nativeWebWindow) : base(nativeWebWindow) {
			_presenter = presenter;
			Initialize();
		}

		public PeerInfoView([NotNull] IViewPresenter presenter) : base(CreateConfiguration()) {
			_presenter = presenter;
			Initialize();
		}

		private void Initialize() {
			var location = CalcLocation();
			if (location != null) {
				NativeWebWindow.Location = location.Value;
			}

			LoadHtmlFromResource("PeerInfo.PeerInfo.html");
		}

		private static Point? CalcLocation() {
			var activeScreen = MyWebWindow.Native.Platform.Current.GetActiveScreen();

			// On a platform with a flipped Y axis the origin is the working area's bottom edge and
			// the offset goes through FlipYIfNeeded.
			var y = MyWebWindow.Native.Platform.Current.IsYFlipped ? activeScreen.WorkingArea.Bottom : activeScreen.WorkingArea.Top;
			var x = activeScreen.WorkingArea.Left;
			var xOffset = (int)(activeScreen.WorkingArea.Width * 0.1f);
			var yOffset = (int)(activeScreen.WorkingArea.Height * 0.1f);
			var px = x + xOffset;
			var py = y + yOffset.FlipYIfNeeded();

			// If the last window shares either coordinate, the offset is added once more: a
			// 1920-wide area at left 0 gives px 192, or 384 when the last X was 192. Only one
			// extra step is taken.
			if (_lastLocation != null && (_lastLocation.Value.X == px || _lastLocation.Value.Y == py)) {
				px = px + xOffset;
				py = py + yOffset.FlipYIfNeeded();
			}

			return new Point(px, py);
		}

		protected override void OnLocationChanged() {
			base.OnLocationChanged();
			_lastLocation = NativeWebWindow.Location;
		}

		[CanBeNull]
		public PeerHubModelViewModel Peer {
			get => _peer;
			set {
				// The old peer and its infos are unsubscribed and deactivated first, so a replaced
				// peer no longer pushes updates into this page.
				if (_peer != null) {
					_peer.PropertyChanged -= PeerOnPropertyChanged;
					_infos?.ForEach(f => {
						f.Deactivate(this);
						f.PropertyChanged -= InfoOnPropertyChanged;
					});
				}

				_peer = value;
				// For null nothing is sent, so the page keeps showing whatever it last received.
				if (_peer == null) {
					return;
				}

				_peer.PropertyChanged += PeerOnPropertyChanged;
				_infos = _peer.CreateInfos();
				_infos.ForEach(f => {
					f.Activate(this);
					f.PropertyChanged += InfoOnPropertyChanged;
				});

				UpdateInfoList();
				UpdateHeader();
			}
		}

		private void UpdateInfoList() {
			// Entries with an empty value are dropped; QuickId is sent as a string Id, which
			// OnActionClicked matches back as a uint. With no infos, null is sent.
			var list = _infos?.Where(w => !w.Value.IsNullOrEmpty())
				.Select(s => new { Id = s.QuickId.ToString(), Category = s.TranslatedCategory, Value = s.Value, Action = s.ActionDescription, ActionIconName = s.ActionIconName, ActionVisible = s.Action != PeerInfoViewModel.PeerAction.None }).ToArray();

			this.SendFromCSharp("set_fields", (object)list!);
		}

		private void InfoOnPropertyChanged(object? sender, PropertyChangedEventArgs e) {
			// Any change to any entry resends the whole filtered list.
			UpdateInfoList();
		}

		private void SetOs() {
			var value = Platform.Current.Kind == RuntimePlatformKind.Mac ? "mac" : "windows";
			this.SendFromCSharp("set_os", value);
		}

		private void UpdateHeader() {
			this.SendFromCSharp("load_header", new { FirstName = Peer?.Line1, LastName = Peer?.TranslatedLine2, Favourite = Peer?.IsFavourite ?? false, Avatar = Peer?.ThumbnailWithHookStateUnselected?.ToDataUri() });
		}

		private void PeerOnPropertyChanged(object? sender, PropertyChangedEventArgs e) {
			// An avatar change sends only the new image; every other peer property resends the
			// full header.
			if (e.PropertyName == nameof(PeerHubModelViewModel.ThumbnailWithHookStateUnselected)) {
				this.SendFromCSharp("set_avatar", sender.Cast<PeerHubModelViewModel>().ThumbnailWithHookStateUnselected?.ToDataUri());
			} else {
				UpdateHeader();
			}
		}

		public event EventHandler<FragmentActionEventArgs>? Action;

		public IHookStateThumbnailImageProfileProvider HookStateThumbnailImageProfileProvider => this;

		public IHookStateImageProfileProvider? HookStateImageProfileProvider => null;
		public IAvailabilityImageProfileProvider? AvailabilityImageProfileProvider => null;

		private HookStateThumbnailImageProfile? _thumbnailImageProfile;

		/// <summary>
		/// Built on first use and then reused for this view: a 128-pixel thumbnail with a 26-pixel
		/// hook-state icon at offset 5, all scaled by ApplyImageScaling.
		/// </summary>
		public HookStateThumbnailImageProfile ThumbnailWithHookStateProfile => _thumbnailImageProfile ??= new HookStateThumbnailImageProfile {
			ImageSize = new Size(128, 128).ApplyImageScaling().ToUcSize(),
			HookStateIcon = {
				ImageSize = new Size(26, 26).ApplyImageScaling().ToUcSize(),
				DrawBorder = HookStateImageProfile.DrawBorderMode.Always,
			},
			HookStateOffset = new Point(5, 5).ApplyImageScaling().ToUcPointF()
		};

		[Callback("minimize")]
		[UsedImplicitly]
		protected void OnMinimize() {
			NativeWebWindow.Minimize();
		}

		[Callback("close")]
		[UsedImplicitly]
		protected void OnClose() {
			Close();
		}

		[Callback("action_clicked")]
		[UsedImplicitly]
		protected void OnActionClicked(EventData e) {
			var id = e.Payload.Value<uint>("id");
			// An id with no matching entry is ignored.
			var info = _infos?.FirstOrDefault(f => f.QuickId == id);

			if (info == null) {
				return;
			}

			switch (info.Action) {
				// Both dial actions make the same call request and differ only in NoPrefix; Email
				// opens with empty subject and body, and any other action raises nothing.
				case PeerInfoViewModel.PeerAction.Dial:
				case PeerInfoViewModel.PeerAction.DialNoPrefix:
					var fragmentActionEventArgs = FragmentActionEventArgs.MakeCall(info.Value, null,
						MessageBoxUtils.MakeCallExceptionHandler);
					fragmentActionEventArgs.NoPrefix = info.Action == PeerInfoViewModel.PeerAction.DialNoPrefix;
					Action.Raise(this, fragmentActionEventArgs);
					break;
				case PeerInfoViewModel.PeerAction.Email:
					Action.Raise(this, FragmentActionEventArgs.Email(info.Value,
						string.Empty,
						string.Empty,
						null,
						MessageBoxUtils.GenericExceptionHandler));
					break;
				default: break;
			}
		}

		[Callback("favorite_clicked")]
		[UsedImplicitly]
		protected void OnFavoriteClicked() {
			// Sends the current Peer with false and reports failures through the generic
			// message-box handler.
			AddRemoveFavourites.Raise(this, new FavouritesAddRemoveEventArgs(Peer, false) {
				Completed = MessageBoxUtils.GenericExceptionHandler
			});
		}

		[BrandableMethod]
		[UsedImplicitly]
		protected void OnBranding([Brandable("ActionAddToFavouritesOnImage", Modifier = BrandingModifiers.Highlighted)] RawImage addToFavOnImage,
								[Brandable("ActionAddToFavouritesOffImage", Modifier = BrandingModifiers.Highlighted)] RawImage addToFavOffImage,
								[Brandable("ActionDialImage", Modifier = BrandingModifiers.Highlighted)] RawImage dialImage,
								[Brandable("ActionEmailImage", Modifier = BrandingModifiers.Highlighted)] RawImage emailImage,
								[Brandable("ActionWebsiteImage2", Modifier = BrandingModifiers.Highlighted)] RawImage websiteImage,
								[Brandable("PresenceWindowMinimizeImage", Modifier = BrandingModifiers.Highlighted)] RawImage minImage,
								[Brandable("PresenceWindowMinimizeHoverImage", Modifier = BrandingModifiers.Highlighted)] RawImage minHoverImage,
								[Brandable("PresenceWindowCloseImage", Modifier = BrandingModifiers.Highlighted)] RawImage closeImage,
								[Brandable("PresenceWindowCloseHoverImage", Modifier = BrandingModifiers.Highlighted)] RawImage closeHoverImage,
								[Brandable("GeneralDarkHeaderBackColor")] UcColor backColor,
								[Brandable("GeneralTextOnDarkHeaderForeColor")] UcColor textColor,
								[Brandable("PeerInfoWindowItemHeaderForeColor")] UcColor itemHeaderColor,
								[Brandable("PeerInfoWindowItemValueForeColor")] UcColor itemValueColor) {
			// The OS name goes out before icons and colours; images are sent as data URIs and
			// colours as hex strings.
			SetOs();
			this.SendFromCSharp("load_icons", new {
				CloseHover = closeHoverImage.ToDataUri(),
				Close = closeImage.ToDataUri(),
				MinHover = minHoverImage.ToDataUri(),
				Min = minImage.ToDataUri(),
				AddToFavOff = addToFavOffImage.ToDataUri(),
				AddToFavOn = addToFavOnImage.ToDataUri(),
				Dial = dialImage.ToDataUri(),
				Email = emailImage.ToDataUri(),
				Website = websiteImage.ToDataUri()
			});

			this.SendFromCSharp("load_colors", new {
				BackColor = backColor.ToHex(),
				TextColor = textColor.ToHex(),
				ItemHeaderColor = itemHeaderColor.ToHex(),
				ItemValueColor = itemValueColor.ToHex()
			});
		}

		protected override void OnLoaded(JavaScriptEventEventArgs e) {
			base.OnLoaded(e);
			// Branding, which sends the icon and colour messages, runs only after the page has
			// loaded; the presenter gets the view last.
			this.ApplyBranding();
			SetDraggable("#chrome");
			SetDraggable("#chrome div");
			_presenter.View = this;
		}

		public event EventHandler<FavouritesAddRemoveEventArgs>? AddRemoveFavourites;
	}
}
