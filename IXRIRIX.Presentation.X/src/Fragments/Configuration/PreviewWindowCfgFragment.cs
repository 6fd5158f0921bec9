/*
 * Configuration fragment for the call preview window. It holds a checkbox for call previews, a
 * checkbox for missed calls only when branding enables missed calls, a select box for the
 * connected hide delay, and an always-on-top checkbox. The constructor decides once whether the
 * missed-calls box exists; SetLoaded and CreateContent skip it when it is null, and its property
 * falls back to false. All values are stored in the controls except
 * ShowPreviewForMessageNotifications, which has no control.
 */
using System.Collections.Generic;
using System.Linq;
using MyWebWindow;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.X.ConfigContent;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Presentation.Fragments.Configuration;
using IXRIRIX.Presentation.ViewModels;
using IXRIRIX.Presentation.X.Misc;
using IXRIRIX.Presentation.X.Views;
using IXRIRIX.Common.Extensions;

namespace IXRIRIX.Presentation.X.Fragments.Configuration
{
    [ConfigFragment(ConfigFragmentType.PreviewBar)]
    public class PreviewWindowCfgFragment : BaseCfgFragment, IPreviewCfgFragment
    {
        private readonly ContentElementWrapper _showPreviewForCallCheckBox;
        private readonly ContentElementWrapper _showPreviewForMissedCallsCheckBox;
        private readonly ContentElementWrapper _ttlComboBox;
        private readonly ContentElementWrapper _alwaysOnTopCheckBox;

        public PreviewWindowCfgFragment(BaseView parent)
            : base(parent, ConfigFragmentType.PreviewBar)
        {
            _showPreviewForCallCheckBox = ContentElement.CreateWithNewId("CheckBox")
                .WithTitle("Show preview for call notifications")
                .CreateWrapper();
            // Read once at construction, so a later branding change does not add or remove the box
            // for this instance.
            if (Branding.General.MissedCallsEnabled.Value)
            {
                _showPreviewForMissedCallsCheckBox = ContentElement.CreateWithNewId("CheckBox")
                    .WithTitle("Show preview for missed calls")
                    .CreateWrapper();
            }

            _ttlComboBox = ContentElement.CreateWithNewId("SelectBox")
                .WithTitle("Connected hide delay")
                .WithWidth("md")
                .WithComboboxItems(TimeoutViewModel.GenerateDefaultSequence().Select(s =>
                {
                    return new ComboBoxItem(s.TranslatedDisplayText, s.TimeoutSeconds.ToString());
                }).ToArray())
                .CreateWrapper();

            _alwaysOnTopCheckBox = ContentElement.CreateWithNewId("CheckBox")
                .WithTitle("Always on top")
                .CreateWrapper();
        }

        public override void SetLoaded()
        {
            base.SetLoaded();
            _showPreviewForCallCheckBox.Parent = (WebWindow)Parent;
            if (_showPreviewForMissedCallsCheckBox != null)
                _showPreviewForMissedCallsCheckBox.Parent = (WebWindow)Parent;
            
            _ttlComboBox.Parent = (WebWindow)Parent;
            _alwaysOnTopCheckBox.Parent = (WebWindow)Parent;
        }

        public override Content[] CreateContent()
        {
            // The list order is the display order: call box, optional missed-calls box, hide
            // delay, always on top.
            var ctrls = new List<ContentElement>();
            ctrls.Add(_showPreviewForCallCheckBox.Element);
            if (_showPreviewForMissedCallsCheckBox != null)
                ctrls.Add(_showPreviewForMissedCallsCheckBox.Element);
            ctrls.Add(_ttlComboBox.Element);
            ctrls.Add(_alwaysOnTopCheckBox.Element);

            return new[] { new Content("Preview window".Translate(), ctrls.ToArray()) };
        }

        public bool ShowPreviewForCallNotifications
        {
            get
            {
                return _showPreviewForCallCheckBox.RetrieveValue(false);
            }
            set
            {
                _showPreviewForCallCheckBox.UpdateValue(value);
            }
        }

        /// <summary>
        /// Kept only in this auto-property. No control is shown for it, so whatever is set is
        /// simply returned.
        /// </summary>
        public bool ShowPreviewForMessageNotifications { get; set; }

        public bool ShowPreviewForMissedCalls
        {
            // Without the box the getter returns false and the setter does nothing.
            get => _showPreviewForMissedCallsCheckBox?.RetrieveValue(false) ?? false;
            set => _showPreviewForMissedCallsCheckBox?.UpdateValue(value);
        }

        public int PreviewWindowTtl
        {
            // 0 is the fallback passed when retrieving the selected seconds.
            get => _ttlComboBox.RetrieveValue(0);
            set => _ttlComboBox.UpdateValue(value.ToString());
        }

        public bool AlwaysOnTop
        {
            get => _alwaysOnTopCheckBox.RetrieveValue(false);
            set => _alwaysOnTopCheckBox.UpdateValue(value);
        }
    }
}
