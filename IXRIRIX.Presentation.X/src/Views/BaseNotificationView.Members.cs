using System.Collections.Generic;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Graphics.Primitives;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Presentation.Misc;
using IXRIRIX.Presentation.ViewModels;
using IXRIRIX.Presentation.X.Fragments.Notifications;
using IXRIRIX.Presentation.X.Misc;

namespace IXRIRIX.Presentation.X.Views
{
    public partial class BaseNotificationView : INotificationHandler
    {
        private const string CenterProperty = "NotificationView.Center";

        private readonly AutoNotificationHider _autoHider;
        private readonly Dictionary<uint, BaseNotificationFragment> _fragments;
        private readonly PerAddinActionImageProfileProvider _actionImageProfileProvider;
        private readonly string _tempViewId;
        private ObservableCollectionEx<NotificationViewModel> _notifications;
        private HookStateThumbnailImageProfile _thumbnailWithHookStateProfile;

        protected bool AlwaysOnTop { get; set; }

        // The page keeps one card per notification id; fragments drive it through these three calls.
        public void HandleAdded(uint id, object state)
        {
            this.SendFromCSharp("add_notification", id, state);
        }

        public void HandleUpdate(uint id, string name, object value)
        {
            this.SendFromCSharp("update_notification", id, name, value);
        }

        public void HandleRemoved(uint id)
        {
            this.SendFromCSharp("remove_notification", id);
        }

        [Brandable("PreviewWindowShowEndpointBoolean")]
        protected bool PreviewWindowShowEndpointBoolean { get; set; }

        [Brandable("PreviewWindowQuadrantIndentPoint")]
        protected UcPointF PreviewWindowQuadrantIndentPoint { get; set; }

        [Brandable("PreviewWindowEndpointBackColor")]
        protected UcColor PreviewWindowEndpointBackColor { get; set; }

        [Brandable("PreviewWindowEndpointForeColor")]
        protected UcColor PreviewWindowEndpointForeColor { get; set; }

        [Brandable("PreviewWindowDurationBackColor")]
        protected UcColor PreviewWindowDurationBackColor { get; set; }

        [Brandable("PreviewWindowDurationForeColor")]
        protected UcColor PreviewWindowDurationForeColor { get; set; }

        [Brandable("PreviewWindowContactBackColor")]
        protected UcColor PreviewWindowContactBackColor { get; set; }

        [Brandable("PreviewWindowNotesForeColor")]
        protected UcColor PreviewWindowNotesForeColor { get; set; }

        [Brandable("PreviewWindowNotesBackColor")]
        protected UcColor PreviewWindowNotesBackColor { get; set; }

        [Brandable("PreviewWindowDeactivatedColor")]
        protected UcColor PreviewWindowDeactivatedColor { get; set; }

        [Brandable("PreviewWindowActivatedColor")]
        protected UcColor PreviewWindowActivatedColor { get; set; }

        [Brandable("TelephonyActionConferenceImage")]
        protected RawImage TelephonyActionConferenceImage { get; set; }

        [Brandable("TelephonyActionConferenceHoverImage")]
        protected RawImage TelephonyActionConferenceHoverImage { get; set; }

        [Brandable("TelephonyActionDeflectImage")]
        protected RawImage TelephonyActionDeflectImageImage { get; set; }

        [Brandable("TelephonyActionDeflectHoverImage")]
        protected RawImage TelephonyActionDeflectHoverImage { get; set; }

        [Brandable("TelephonyActionHangupImage")]
        protected RawImage TelephonyActionHangupImage { get; set; }

        [Brandable("TelephonyActionHangupHoverImage")]
        protected RawImage TelephonyActionHangupHoverImage { get; set; }

        [Brandable("TelephonyActionAnswerImage")]
        protected RawImage TelephonyActionAnswerImage { get; set; }

        [Brandable("TelephonyActionAnswerHoverImage")]
        protected RawImage TelephonyActionAnswerHoverImage { get; set; }

        [Brandable("TelephonyActionSendDigitsImage")]
        protected RawImage TelephonyActionSendDigitsImage { get; set; }

        [Brandable("TelephonyActionSendDigitsHoverImage")]
        protected RawImage TelephonyActionSendDigitsHoverImage { get; set; }

        [Brandable("TelephonyActionHoldImage")]
        protected RawImage TelephonyActionHoldImage { get; set; }

        [Brandable("TelephonyActionHoldHoverImage")]
        protected RawImage TelephonyActionHoldHoverImage { get; set; }

        [Brandable("TelephonyActionUnholdImage")]
        protected RawImage TelephonyActionUnholdImage { get; set; }

        [Brandable("TelephonyActionUnholdHoverImage")]
        protected RawImage TelephonyActionUnholdHoverImage { get; set; }

        [Brandable("TelephonyActionTransferImage")]
        protected RawImage TelephonyActionTransferImage { get; set; }

        [Brandable("TelephonyActionTransferHoverImage")]
        protected RawImage TelephonyActionTransferHoverImage { get; set; }

        [Brandable("TelephonyActionConsultImage")]
        protected RawImage TelephonyActionConsultImage { get; set; }

        [Brandable("TelephonyActionConsultHoverImage")]
        protected RawImage TelephonyActionConsultHoverImage { get; set; }

        [Brandable("TelephonyActionTransferCompleteImage")]
        protected RawImage TelephonyActionTransferCompleteImage { get; set; }

        [Brandable("TelephonyActionTransferCompleteHoverImage")]
        protected RawImage TelephonyActionTransferCompleteHoverImage { get; set; }

        [Brandable("TelephonyActionTransferCancelImage")]
        protected RawImage TelephonyActionTransferCancelImage { get; set; }

        [Brandable("TelephonyActionTransferCancelHoverImage")]
        protected RawImage TelephonyActionTransferCancelHoverImage { get; set; }

        [Brandable("TelephonyActionMakeCallImage")]
        protected RawImage TelephonyActionMakeCallImage { get; set; }

        [Brandable("TelephonyActionMakeCallHoverImage")]
        protected RawImage TelephonyActionMakeCallHoverImage { get; set; }

        [Brandable("TelephonyActionMuteImage")]
        protected RawImage TelephonyActionMuteImage { get; set; }

        [Brandable("TelephonyActionMuteHoverImage")]
        protected RawImage TelephonyActionMuteHoverImage { get; set; }

        [Brandable("TelephonyActionUnmuteImage")]
        protected RawImage TelephonyActionUnmuteImage { get; set; }

        [Brandable("TelephonyActionUnmuteHoverImage")]
        protected RawImage TelephonyActionUnmuteHoverImage { get; set; }

        [Brandable("PreviewWindowGreenTickImage")]
        protected RawImage PreviewWindowGreenTickImage { get; set; }

        [Brandable("PreviewWindowGreenTickHoverImage")]
        protected RawImage PreviewWindowGreenTickHoverImage { get; set; }

        [Brandable("PreviewWindowRedCrossImage")]
        protected RawImage PreviewWindowRedCrossImage { get; set; }

        [Brandable("PreviewWindowRedCrossHoverImage")]
        protected RawImage PreviewWindowRedCrossHoverImage { get; set; }

        [Brandable("PreviewWindowCloseImage")]
        protected RawImage PreviewWindowCloseImage { get; set; }

        [Brandable("PreviewWindowCloseHoverImage")]
        protected RawImage PreviewWindowCloseHoverImage { get; set; }
    }
}
