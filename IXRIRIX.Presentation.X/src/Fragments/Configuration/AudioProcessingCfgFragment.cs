/*
 * Builds the audio processing section with three select boxes: echo cancellation, auto gain
 * control and noise reduction. The Available* setters fill each box from enum view models, with
 * the translated description as the visible text and StringValue as the item value. The Selected*
 * properties read and write that string value through the wrapper. Wrappers are created in the
 * constructor and attached to the host window in SetLoaded.
 */
using System.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.X.ConfigContent;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Presentation.Fragments.Configuration;
using IXRIRIX.Presentation.X.Views;

namespace IXRIRIX.Presentation.X.Fragments.Configuration
{
	[ConfigFragment(ConfigFragmentType.AudioProcessing)]
    internal class AudioProcessingCfgFragment : BaseCfgFragment, IAudioProcessingCfgFragment
    {
        #region Private Fields

        /// <summary>
        /// Each wrapper follows the same pattern: built here, parented in SetLoaded, filled by its
        /// Available* setter.
        /// </summary>
        private readonly ContentElementWrapper _echoComboBox;
        private readonly ContentElementWrapper _agcComboBox;
        private readonly ContentElementWrapper _nrComboBox;
        #endregion

        /// <inheritdoc />
        public AudioProcessingCfgFragment(BaseView parent)
            : base(parent, ConfigFragmentType.AudioProcessing)
        {
            // The title is passed with translation requested, the same as the other two boxes.
            _echoComboBox = ContentElement.CreateWithNewId("SelectBox")
                .WithWidth("md")
                .WithTitle("Echo cancelllation", true)
                .CreateWrapper();

            _agcComboBox = ContentElement.CreateWithNewId("SelectBox")
                .WithWidth("md")
                .WithTitle("Auto gain control", true)
                .CreateWrapper();

            _nrComboBox = ContentElement.CreateWithNewId("SelectBox")
                .WithWidth("md")
                .WithTitle("Noise reduction", true)
                .CreateWrapper();
        }
        public override void SetLoaded()
        {
            base.SetLoaded();
            // Calls the base first so IsLoaded is set, then attaches each box; the casts throw if
            // Parent is not a WebWindow.
            _echoComboBox.Parent = (MyWebWindow.WebWindow)Parent;
            _agcComboBox.Parent = (MyWebWindow.WebWindow)Parent;
            _nrComboBox.Parent = (MyWebWindow.WebWindow)Parent;
        }

        public override Content[] CreateContent()
        {
            // The section caption is passed as the literal "Processing", with no Translate call.
            return new[] { new Content("Processing", _echoComboBox.Element, _agcComboBox.Element, _nrComboBox.Element) };
        }

        /// <summary>
        /// A Selected* value matches an item only if it equals one of the StringValue entries given
        /// here.
        /// </summary>
        public EnumViewModel[] AvailableEchoCancellations
        {
            set =>
                _echoComboBox.UpdateComboboxItems(value.ToEnumerableWithNullCheck().Select(s => new ComboBoxItem(s.TranslatedDescription, s.StringValue)).ToArray());
        }

        public EnumViewModel[] AvailableAutoGains
        {
            set =>
                _agcComboBox.UpdateComboboxItems(value.ToEnumerableWithNullCheck().Select(s => new ComboBoxItem(s.TranslatedDescription, s.StringValue)).ToArray());
        }

        public EnumViewModel[] AvailableNoiseReductions
        {
            set =>
                _nrComboBox.UpdateComboboxItems(value.ToEnumerableWithNullCheck().Select(s => new ComboBoxItem(s.TranslatedDescription, s.StringValue)).ToArray());
        }

        /// <summary>
        /// These get and set the item value string, not the visible description.
        /// </summary>
        public string SelectedEchoCancellation    { get => _echoComboBox.StringValue; set => _echoComboBox.StringValue = value; }
        public string SelectedAutoGain            { get => _agcComboBox.StringValue;  set => _agcComboBox.StringValue = value; }
        public string SelectedNoiseReduction      { get => _nrComboBox.StringValue;   set => _nrComboBox.StringValue = value; }
    }
}
