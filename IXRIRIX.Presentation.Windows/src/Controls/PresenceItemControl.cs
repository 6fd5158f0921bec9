/*
 * Displays one peer as a row: avatar, name, status line, optional dial-string link, key and
 * agent-state indicators, and a roll-over panel of action icons. UpdateFrom copies a
 * PeerHubModelViewModel into these child controls and keeps the model in Tag. Icon images come
 * from the Brandable properties and OnBranding parameters; the favourites and always-monitor icons
 * are chosen on each update from the stored images. Icon clicks re-raise as this control's events
 * with the control as sender; the Teams and Webex icons share one handler that opens the URL held
 * in the clicked label's Tag.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using IXRIRIX.Common;
using IXRIRIX.Common.Analytics;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics.Default.Extensions;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Utils;
using IXRIRIX.Common.Windows.Attributes;
using IXRIRIX.Common.Windows.Extensions;
using IXRIRIX.Common.Windows.Utils;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.Windows.Controls
{
    [NonTranslatableControl]
    [BrandableProperty(nameof(HoverColor), "GeneralHoverColor")]
    [BrandableField("Image", branding: "PresenceKeyImage", componentNames: new[] { nameof(keyPictureBox) })]
    public partial class PresenceItemControl : RollingPanelUserControl
    {
        public PresenceItemControl()
        {
            // InitializeComponent has to come first because it creates the labels and
            // hoverImageComponent1 that branding assigns images to; until then those fields are
            // null.
            this.InitializeComponent();
            this.ApplyBranding();
        }

        // Read only by UpdateFrom, so a change shows at the next update. When true and the dial
        // string is non-empty, the link is shown, and the status line can be dropped for a peer
        // without availability.
        [System.ComponentModel.Browsable(false)]
        public bool ShowTel { get; set; }

        // Makes UpdateFrom use the initials thumbnail instead of the picture thumbnail for Avatar.
        [System.ComponentModel.Browsable(false)]
        public bool NoAvatar { get; set; }

        // Raised both by the make-call icon and by the dial-string link, so subscribers cannot
        // tell which one was clicked; the sender is always this control.
        public event EventHandler MakeCallClicked;

        public event EventHandler PeerInfoClicked;

        public event EventHandler Consult;

        public event EventHandler ConferenceStart;

        public event EventHandler CallbackEmail;

        public event EventHandler Pickup;

        public event EventHandler Transfer;

        public event EventHandler AddRemoveFavourites;

        public event EventHandler AddRemoveAlwaysMonitor;

        // Can be called again for each new model. It sets visibility for most icons, but it never
        // touches the show-user, consult, transfer and conference icons, which keep their earlier
        // state.
        public void UpdateFrom(PeerHubModelViewModel vm, bool alwaysMonitorVisible) 
        {
            // Handlers of this control's events get the control as sender, so the model stored
            // here tells them which peer was acted on.
            this.Tag = vm;

            var showKeyIndicator = vm.IsCallCenterView && vm.IsSignedOutOrNotJoined;

            keyPictureBox.Visible = showKeyIndicator;

            var showAcdIndicator = vm.AgentState != AgentState.Unknown;

            // When the state is Unknown the old image is left in place, but the box is hidden
            // below. A null AgentStateImage clears the image.
            if (vm.AgentState != AgentState.Unknown)
            {
                acdPictureBox.Image = vm.AgentStateImage?.ToImage();
            }

            acdPictureBox.Visible = showAcdIndicator;
            // Truth table: key shown and state Unknown gives a visible placeholder in column 4;
            // key shown with a known state shows the agent icon instead; key hidden hides the
            // placeholder either way.
            acdPlaceholderLabel.Visible = showKeyIndicator && !showAcdIndicator;

            // Computed once and used twice: for whether the status line is kept and for the link's
            // visibility.
            var showTel =
                this.ShowTel
                && !string.IsNullOrEmpty(vm.DialString);

            this.lblName.Text = vm.Line1;

            var texts = new List<string>();

            // Line2 is dropped only when the peer has no availability and the link is shown.
            // Example: HasAvailability false, ShowTel true, DialString non-empty gives no Line2,
            // so only a break reason, if any, remains.
            if (vm.HasAvailability || !showTel)
            {
                texts.Add(vm.TranslatedLine2);
            }

            if (!vm.BreakReasonDescription.IsNullOrEmpty())
            {
                texts.Add(vm.BreakReasonDescription);
            }

            // Empty entries are filtered before joining, so a null Line2 plus a break reason shows
            // just the reason. Visibility counts the list before filtering, so a lone empty Line2
            // still shows an empty label.
            this.avLabel.Text = string.Join(" | ", texts.WhereIsNotNullOrEmpty());
            this.avLabel.Visible = texts.Any();

            this.linkLabel1.Text = vm.DialString;

            // Both the control-level setting and the model must allow the call.
            this.makecallLabel.Visible = this.CanMakeCall && vm.CanMakeCall;
            this.callbackEmailLabel.Visible = this.CanCallbackEmail && !vm.Email.IsNullOrEmpty();
            this.linkLabel1.Visible = showTel;
            // A null thumbnail clears the avatar through the null-conditional.
            this.Avatar = (this.NoAvatar ? vm.InitialsThumbnailWithHookStateUnselected : vm.ThumbnailWithHookStateUnselected)?.ToImage();

            this.teamsLabel.Visible = vm.IsTeamsEnabled && !vm.TeamsUrl.IsNullOrEmpty();
            // teamsLabel_Click reads this Tag back as the URL to open.
            this.teamsLabel.Tag = vm.TeamsUrl;

            this.webexLabel.Visible = vm.IsWebexEnabled && !vm.WebexUrl.IsNullOrEmpty();
            // Same Tag scheme as Teams; the click goes to teamsLabel_Click as well.
            this.webexLabel.Tag = vm.WebexUrl;

            this.pickupLabel.Visible = vm.CanPickup;

            // Either flag counts the peer as a favourite.
            var isFavourite = vm.IsFavourite || vm.IsInFavourites;

            // A favourite gets the Off image set, others the On set. The unhover image is kept
            // equal to Image so that leaving the icon restores the image for the current state.
            this.favouritesLabel.Image = isFavourite ? this.FavOffImage : this.FavOnImage;
            this.hoverImageComponent1.SetUnhoverImage(this.favouritesLabel, isFavourite ? this.FavOffImage : this.FavOnImage);
            this.hoverImageComponent1.SetHoverImage(this.favouritesLabel, isFavourite ? this.FavOffHoverImage : this.FavOnHoverImage);

            var isAlwaysMonitor = vm.IsAlwaysMonitor || vm.IsInAlwaysMonitoredList;

            // A favourite never shows this icon, even when the caller allows it.
            this.alwaysMonitorLabel.Visible = alwaysMonitorVisible && !isFavourite;
            this.alwaysMonitorLabel.Image = isAlwaysMonitor ? this.AlwaysMonitorOffImage : this.AlwaysMonitorOnImage;
            this.hoverImageComponent1.SetUnhoverImage(this.alwaysMonitorLabel, isAlwaysMonitor ? this.AlwaysMonitorOffImage : this.AlwaysMonitorOnImage);
            this.hoverImageComponent1.SetHoverImage(this.alwaysMonitorLabel, isAlwaysMonitor ? this.AlwaysMonitorOffHoverImage : this.AlwaysMonitorOnHoverImage);

            // Tooltips are set again on each update, through translation, replacing the English
            // ones from InitializeComponent. The favourites and always-monitor texts follow the
            // current state.
            this.toolTip.SetToolTip(this.makecallLabel, (string)(TranslatedString)"Make call");
            this.toolTip.SetToolTip(this.showuserLabel, (string)(TranslatedString)"Show user");
            this.toolTip.SetToolTip(this.consLabel, (string)(TranslatedString)"Consult");
            this.toolTip.SetToolTip(this.transLabel, (string)(TranslatedString)"Transfer");
            this.toolTip.SetToolTip(this.confStartLabel, (string)(TranslatedString)"Conference");
            this.toolTip.SetToolTip(this.teamsLabel, (string)(TranslatedString)"Chat in Microsoft Teams");
            this.toolTip.SetToolTip(this.webexLabel, (string)(TranslatedString)"Chat in Cisco Webex");
            this.toolTip.SetToolTip(this.pickupLabel, (string)(TranslatedString)"Pickup");
            this.toolTip.SetToolTip(this.favouritesLabel, (string)(TranslatedString)(isFavourite ? "Remove from favorites" : "Add to favorites"));
            this.toolTip.SetToolTip(this.alwaysMonitorLabel, (string)(TranslatedString)(isAlwaysMonitor ? "Remove from always monitor list" : "Add to always monitor list"));
            this.toolTip.SetToolTip(this.callbackEmailLabel, (string)(TranslatedString)"Callback Email");
        }

        [Brandable(branding: "TelephonyActionAddToFavouritesOffImage")]
        private Image FavOffImage { get; set; }

        [Brandable(branding: "TelephonyActionAddToFavouritesOffHoverImage")]
        private Image FavOffHoverImage { get; set; }

        [Brandable(branding: "TelephonyActionAddToFavouritesOnImage")]
        private Image FavOnImage { get; set; }

        [Brandable(branding: "TelephonyActionAddToFavouritesOnHoverImage")]
        private Image FavOnHoverImage { get; set; }

        [Brandable(branding: "TelephonyActionAddAlwaysMonitorListImage")]
        private Image AlwaysMonitorOnImage { get; set; }

        [Brandable(branding: "TelephonyActionAddAlwaysMonitorListHoverImage")]
        private Image AlwaysMonitorOnHoverImage { get; set; }

        [Brandable(branding: "TelephonyActionRemoveAlwaysMonitorListImage")]
        private Image AlwaysMonitorOffImage { get; set; }

        [Brandable(branding: "TelephonyActionRemoveAlwaysMonitorListHoverImage")]
        private Image AlwaysMonitorOffHoverImage { get; set; }

        // Gives each fixed icon the same image as Image and as unhover image, plus a hover image.
        // Favourites and always-monitor are left out because their images depend on per-peer state
        // and are set in UpdateFrom.
        [BrandableMethod]
        private void OnBranding(
            [Brandable(branding: "TelephonyActionMakeCallImage")] Image makeCallImage,
            [Brandable(branding: "TelephonyActionMakeCallHoverImage")] Image makeCallHoverImage,
            [Brandable(branding: "PresenceShowImage")] Image presenceImage,
            [Brandable(branding: "PresenceShowHoverImage")] Image presenceHoverImage,
            [Brandable(branding: "TelephonyActionTeamsImage")] Image teamsImage,
            [Brandable(branding: "TelephonyActionTeamsHoverImage")] Image teamsHoverImage,
            [Brandable(branding: "TelephonyActionWebexImage")] Image webexImage,
            [Brandable(branding: "TelephonyActionWebexHoverImage")] Image webexHoverImage,
            [Brandable(branding: "TelephonyActionConsultImage")] Image consImage,
            [Brandable(branding: "TelephonyActionConsultHoverImage")] Image consHoverImage,
            [Brandable(branding: "TelephonyActionTransferImage")] Image transImage,
            [Brandable(branding: "TelephonyActionTransferHoverImage")] Image transHoverImage,
            [Brandable(branding: "TelephonyActionPickupImage")] Image pickupImage,
            [Brandable(branding: "TelephonyActionPickupHoverImage")] Image pickupHoverImage,
            [Brandable(branding: "TelephonyActionConferenceImage")] Image confImage,
            [Brandable(branding: "TelephonyActionConferenceHoverImage")] Image confHoverImage,
            [Brandable(branding: "TelephonyActionCallbackEmailImage")] Image callbackImage,
            [Brandable(branding: "TelephonyActionCallbackEmailHoverImage")] Image callbackHoverImage)
        {
            this.callbackEmailLabel.Image = callbackImage;
            this.hoverImageComponent1.SetUnhoverImage(this.callbackEmailLabel, callbackImage);
            this.hoverImageComponent1.SetHoverImage(this.callbackEmailLabel, callbackHoverImage);

            this.makecallLabel.Image = makeCallImage;
            this.hoverImageComponent1.SetUnhoverImage(this.makecallLabel, makeCallImage);
            this.hoverImageComponent1.SetHoverImage(this.makecallLabel, makeCallHoverImage);

            this.pickupLabel.Image = pickupImage;
            this.hoverImageComponent1.SetUnhoverImage(this.pickupLabel, pickupImage);
            this.hoverImageComponent1.SetHoverImage(this.pickupLabel, pickupHoverImage);

            this.showuserLabel.Image = presenceImage;
            this.hoverImageComponent1.SetUnhoverImage(this.showuserLabel, presenceImage);
            this.hoverImageComponent1.SetHoverImage(this.showuserLabel, presenceHoverImage);

            this.teamsLabel.Image = teamsImage;
            this.hoverImageComponent1.SetUnhoverImage(this.teamsLabel, teamsImage);
            this.hoverImageComponent1.SetHoverImage(this.teamsLabel, teamsHoverImage);

            this.webexLabel.Image = webexImage;
            this.hoverImageComponent1.SetUnhoverImage(this.webexLabel, webexImage);
            this.hoverImageComponent1.SetHoverImage(this.webexLabel, webexHoverImage);

            this.consLabel.Image = consImage;
            this.hoverImageComponent1.SetUnhoverImage(this.consLabel, consImage);
            this.hoverImageComponent1.SetHoverImage(this.consLabel, consHoverImage);

            this.transLabel.Image = transImage;
            this.hoverImageComponent1.SetUnhoverImage(this.transLabel, transImage);
            this.hoverImageComponent1.SetHoverImage(this.transLabel, transHoverImage);

            this.confStartLabel.Image = confImage;
            this.hoverImageComponent1.SetUnhoverImage(this.confStartLabel, confImage);
            this.hoverImageComponent1.SetHoverImage(this.confStartLabel, confHoverImage);
        }

        // Stored in the label5 PictureBox, which is zoomed to 32 by 32 pixels.
        public Image Avatar
        {
            get
            {
                return this.label5.Image;
            }
            set
            {
                this.label5.Image = value;
            }
        }

        // Defaults to true. It is read only in UpdateFrom, so changing it takes effect at the next
        // update.
        private bool _canMakeCall = true;
        [System.ComponentModel.DefaultValue(true)]
        public bool CanMakeCall
        {
            get
            {
                return _canMakeCall;
            }
            set
            {
                _canMakeCall = value;
            }
        }

        // Defaults to false. Together with a non-empty model email, it decides whether the
        // callback-email icon is shown at the next update.
        private bool _canCallbackEmail;
        [System.ComponentModel.DefaultValue(false)]
        public bool CanCallbackEmail
        {
            get
            {
                return _canCallbackEmail;
            }
            set
            {
                _canCallbackEmail = value;
            }
        }

        // Backed directly by the label's Visible, with no field. Because the roll-over panel
        // starts hidden and a WinForms Visible getter reports false under a hidden parent, this
        // can read false right after being set to true.
        [System.ComponentModel.DefaultValue(false)]

        public bool ShowTransfer
        {
            get
            {
                return this.transLabel.Visible;
            }
            set
            {
                this.transLabel.Visible = value;
            }
        }

        // Same behaviour as ShowTransfer, for the consult icon; UpdateFrom never overrides it.
        [System.ComponentModel.DefaultValue(false)]

        public bool ShowConsult
        {
            get
            {
                return this.consLabel.Visible;
            }
            set
            {
                this.consLabel.Visible = value;
            }
        }

        // Same behaviour as ShowTransfer, for the conference icon.
        [System.ComponentModel.DefaultValue(false)]
        public bool ShowConferenceStart
        {
            get
            {
                return this.confStartLabel.Visible;
            }
            set
            {
                this.confStartLabel.Visible = value;
            }
        }

        public static readonly Size SizeInfo = new Size(411, 43);

        private void PeerUserControl2_MouseEnter(object sender, System.EventArgs e)
        {
        }

        private void PeerUserControl2_MouseLeave(object sender, System.EventArgs e)
        {
        }

        private void PeerUserControl2_Load(object sender, System.EventArgs e)
        {
        }

        // Wired to the make-call icon in InitializeComponent.
        private void label1_Click(object sender, System.EventArgs e)
        {
            this.MakeCallClicked?.Invoke(this, System.EventArgs.Empty);
        }

        private void lblNumber_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            this.MakeCallClicked?.Invoke(this, System.EventArgs.Empty);
        }

        // Wired to the show-user icon; Raise passes this control as sender.
        private void Label2_Click(object sender, System.EventArgs e)
        {
            this.PeerInfoClicked.Raise(this);
        }

        // Wired to the dial-string link, so clicking the number acts the same as the make-call
        // icon.
        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            this.MakeCallClicked?.Invoke(this, System.EventArgs.Empty);
        }

        private void toolTip_Popup(object sender, PopupEventArgs e)
        {
        }

        // Handles both Teams and Webex clicks, and both log the Teams event name. The label is
        // only visible with a non-empty URL; a Tag that isn't an absolute URI makes the Uri
        // constructor throw.
        private void teamsLabel_Click(object sender, System.EventArgs e)
        {
            Analyst.Current.TrackEvent("Presence.TeamChat.Started", null);
            ProcessUtils.OpenUrl(new Uri(sender.Cast<Label>().Tag.ToString()));
        }

        // Like the handlers below, it re-raises the click as a control event; subscribers find the
        // peer in Tag.
        private void transLabel_Click(object sender, System.EventArgs e)
        {
            this.Transfer.Raise(this);
        }

        private void consLabel_Click(object sender, System.EventArgs e)
        {
            this.Consult.Raise(this);
        }

        private void pickupLabel_Click(object sender, System.EventArgs e)
        {
            this.Pickup.Raise(this);
        }

        private void alwaysMonitorLabel_Click(object sender, System.EventArgs e)
        {
            this.AddRemoveAlwaysMonitor.Raise(this);
        }

        private void favouritesLabel_Click(object sender, System.EventArgs e)
        {
            this.AddRemoveFavourites.Raise(this);
        }

        private void confStartLabel_Click(object sender, System.EventArgs e)
        {
            this.ConferenceStart.Raise(this);
        }

        private void callbackEmailLabel_Click(object sender, System.EventArgs e)
        {
            this.CallbackEmail.Raise(this);
        }
    }
}
