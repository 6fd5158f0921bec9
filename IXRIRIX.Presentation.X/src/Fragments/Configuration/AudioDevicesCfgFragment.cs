/*
 * Builds the audio device settings section: read-only microphone, speaker and ringer boxes, each
 * with a "..." button that opens a modal picker, plus a network card select box. The write-only
 * Available* setters index device lists by Id, and the Selected* setters store the current choice
 * and re-render the matching box text. ShowPopup merges the stored selection with active,
 * unselected available devices, and writes back the enabled items only when the picker returns a
 * result. A box's text is computed only when its Selected* value is set, so the Available* lists
 * must already be in place for the name fallback in PrintText to apply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyWebWindow;
using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.X.ConfigContent;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Common.X.Misc;
using IXRIRIX.Presentation.Fragments.Configuration;
using IXRIRIX.Presentation.ViewModels;
using IXRIRIX.Presentation.X.Views;

namespace IXRIRIX.Presentation.X.Fragments.Configuration
{
    [ConfigFragment(ConfigFragmentType.AudioDevices)]
    public class AudioDevicesCfgFragment : BaseCfgFragment, IAudioDevicesCfgFragment
    {
        #region Private Fields

        /// <summary>
        /// Created in the constructor but only linked to the host window in SetLoaded.
        /// </summary>
        private readonly ContentElementWrapper _micTextBox;
        private readonly ContentElementWrapper _headsetsTextBox;
        private readonly ContentElementWrapper _ringerTextBox;
        private readonly ContentElementWrapper _networkCardSelectBox;

        /// <summary>
        /// These hold the arrays as given or as produced by the picker, and may be null; every
        /// reader passes them through the null-checking helpers first.
        /// </summary>
        private Common.Preferences.Preferences.Audio.PrefAudioDeviceInfo[] _selectedRingers;
        private Common.Preferences.Preferences.Audio.PrefAudioDeviceInfo[] _selectedMicrophones;
        private Common.Preferences.Preferences.Audio.PrefAudioDeviceInfo[] _selectedHeadsets;

        /// <summary>
        /// Each dictionary is keyed by device Id and is replaced wholesale by its Available*
        /// setter, never edited in place. It supplies the candidate devices in ShowPopup and the
        /// name fallback in PrintText.
        /// </summary>
        private Dictionary<string, AudioDeviceViewModel> _availableHeadsetsDict = new Dictionary<string, AudioDeviceViewModel>();
        private Dictionary<string, AudioDeviceViewModel> _availableRingersDict = new Dictionary<string, AudioDeviceViewModel>();
        private Dictionary<string, AudioDeviceViewModel> _availableMicDict = new Dictionary<string, AudioDeviceViewModel>();

        /// <summary>
        /// Each title is used untranslated by WithTitle, which is asked to translate it, and
        /// translated at click time as the picker caption.
        /// </summary>
        private const string MicrophoneTitle = "Microphone";
        private const string SpeakerTitle = "Speaker";
        private const string RingerTitle = "Ringer";

        #endregion

        public AudioDevicesCfgFragment(BaseView parent)
            : base(parent, ConfigFragmentType.AudioDevices)
        {
            // Read-only, so the text changes only through the picker opened by the action button.
            _micTextBox = ContentElement.CreateWithNewId("ActionTextBox")
                .WithTitle(MicrophoneTitle, translate: true)
                .WithActionButtonText("...", true)
                .WithReadOnly(true)
                .WithWidth("lg")
                .CreateWrapper();

            // Each handler fixes the popup mode for its box; the caption is translated when the
            // button is clicked, not when the box is built.
            _micTextBox.ButtonClick += (sender, args) => ShowPopup(PopupMode.Microphone, MicrophoneTitle.Translate());

            _headsetsTextBox = ContentElement.CreateWithNewId("ActionTextBox")
                .WithTitle(SpeakerTitle, true)
                .WithReadOnly(true)
                .WithActionButtonText("...", true)
                .WithWidth("lg")
                .CreateWrapper();

            _headsetsTextBox.ButtonClick += (sender, args) => ShowPopup(PopupMode.Headset, SpeakerTitle.Translate());

            _ringerTextBox = ContentElement.CreateWithNewId("ActionTextBox")
                .WithTitle(RingerTitle, true)
                .WithReadOnly(true)
                .WithActionButtonText("...", true)
                .WithWidth("lg")
                .CreateWrapper();

            _ringerTextBox.ButtonClick += (sender, args) => ShowPopup(PopupMode.Ringer, RingerTitle.Translate());

            // Has no action button; its items come from AvailableNetworkInterfaces and its value
            // is an interface Id.
            _networkCardSelectBox = ContentElement.CreateWithNewId("SelectBox")
                .WithTitle("Network card", true)
                .WithWidth("lg")
                .CreateWrapper();
        }
        /// <summary>
        /// Calls the base first so IsLoaded becomes true, then attaches every wrapper to the parent
        /// window. The casts throw if Parent is not a WebWindow.
        /// </summary>
        public override void SetLoaded()
        {
            base.SetLoaded();
            _micTextBox.Parent = (WebWindow)Parent;
            _headsetsTextBox.Parent = (WebWindow)Parent;
            _ringerTextBox.Parent = (WebWindow)Parent;
            _networkCardSelectBox.Parent = (WebWindow)Parent;
        }
        /// <summary>
        /// All four controls share one translated "Devices" section, in the order listed.
        /// </summary>
        public override Content[] CreateContent()
        {
            return new[]
            {
                new Content("Devices".Translate(), _micTextBox.Element, _headsetsTextBox.Element, _ringerTextBox.Element, _networkCardSelectBox.Element),
            };
        }

        #region IAudioDevicesCfgFragment

        /// <summary>
        /// Each assignment rebuilds the dictionary but does not refresh text already shown; set the
        /// matching Selected* property again to re-render it.
        /// </summary>
        public AudioDeviceViewModel[] AvailableMicrophones { set => CreateDict(value, out _availableMicDict); }
        public AudioDeviceViewModel[] AvailableRingers { set => CreateDict(value, out _availableRingersDict); }
        public AudioDeviceViewModel[] AvailableHeadsets { set => CreateDict(value, out _availableHeadsetsDict); }

        /// <summary>
        /// The setter stores the array unchanged and immediately rebuilds the ringer box text from
        /// it.
        /// </summary>
        public Common.Preferences.Preferences.Audio.PrefAudioDeviceInfo[] SelectedRingers
        {
            get => _selectedRingers;
            set
            {
                _selectedRingers = value;
                PrintText(value, _availableRingersDict, _ringerTextBox);
            }
        }

        public Common.Preferences.Preferences.Audio.PrefAudioDeviceInfo[] SelectedMicrophones
        {
            get => _selectedMicrophones;
            set
            {
                _selectedMicrophones = value;
                PrintText(value, _availableMicDict, _micTextBox);
            }
        }

        public Common.Preferences.Preferences.Audio.PrefAudioDeviceInfo[] SelectedHeadsets
        {
            get => _selectedHeadsets;
            set
            {
                _selectedHeadsets = value;
                PrintText(value, _availableHeadsetsDict,
                    _headsetsTextBox);
            }
        }


        public NetworkInterfaceViewModel[] AvailableNetworkInterfaces
        {
            set
            {
                // Each interface becomes an item with Description as the visible text and Id as
                // the value; a null array goes through the null-checking helper.
                _networkCardSelectBox.Element.WithComboboxItems(value.ToEnumerableWithNullCheck().Select(s => new ComboBoxItem(s.Description, s.Id)).ToArray());
            }
        }

        /// <summary>
        /// Reads and writes the select box value as a string, the Id given to the items above.
        /// </summary>
        public string SelectedNetworkInterface
        {
            get => _networkCardSelectBox.RetrieveValue<string>();
            set => _networkCardSelectBox.UpdateValue(value);
        }

        #endregion

        #region Protected Decl

        /// <summary>
        /// Selects which dictionary, stored selection and setter ShowPopup uses.
        /// </summary>
        protected enum PopupMode { Microphone, Ringer, Headset }

        #endregion

        #region Methods

        private void ShowPopup(PopupMode mode, string caption)
        {
            AudioDeviceViewModel[] available;
            Common.Preferences.Preferences.Audio.PrefAudioDeviceInfo[] selected;
            switch (mode)
            {
                case PopupMode.Headset:
                    available = _availableHeadsetsDict.Values.ToArray();
                    selected = SelectedHeadsets;
                    break;
                case PopupMode.Microphone:
                    available = _availableMicDict.Values.ToArray();
                    selected = SelectedMicrophones;
                    break;
                case PopupMode.Ringer:
                    available = _availableRingersDict.Values.ToArray();
                    selected = SelectedRingers;
                    break;
                default:
                    throw new NotImplementedException(mode.ToString());
            }
            // Stored selections are listed first and checked, even if inactive or missing from the
            // available list; the set records their Ids. Example: selected [A] and available {A
            // active, B active, C inactive} give A checked, then B unchecked; C is left out.
            var added = new HashSet<string>();
            var items = new List<AudioPickerWindow.Item>();
            
            foreach (var c in selected.ToArrayWithNullCheck())
            {
                items.Add(new AudioPickerWindow.Item(c.Id, c.Name, true));
                added.Add(c.Id);
            }

            // Skipping Ids already in the set keeps a selected device from appearing twice.
            foreach (var w in available.Where(w => !added.Contains(w.Id) && w.IsActive))
            {
                items.Add(new AudioPickerWindow.Item(w.Id, w.Name, false));
            }

            // The using block disposes the picker on every path, including the early return on
            // cancel.
            using (var picker = new AudioPickerWindow(caption, items.ToArray()))
            {
                // The picker is loaded before it is shown modally; the code after ShowModal reads
                // Result once the modal call returns.
                picker.WaitForLoaded();
                picker.ShowModal();

                // A null Result leaves both the stored selection and the box text unchanged.
                if (picker.Result == null) return;

                // Only enabled items are kept, in the picker's order; if none are enabled, an
                // empty array is stored and the selection is cleared.
                var newSelection = picker.Result.Where(w => w.Enabled).Select(s => new Common.Preferences.Preferences.Audio.PrefAudioDeviceInfo() { Id = s.Id, Name = s.Name }).ToArray();
                switch (mode)
                {
                    case PopupMode.Headset:
                        // Assigning through the property rather than the field also refreshes the
                        // box text.
                        SelectedHeadsets = newSelection;
                        break;
                    case PopupMode.Microphone:
                        SelectedMicrophones = newSelection;
                        break;
                    case PopupMode.Ringer:

                        SelectedRingers = newSelection;
                        break;
                    default:
                        throw new NotImplementedException(mode.ToString());
                }
            }
        }

        /// <summary>
        /// For each device the text uses the stored Name, else the Name of the available device
        /// with that Id, else the raw Id, joined with ", ". Example: [{Id "x", Name null}, {Id "y",
        /// Name "Jack"}] with "x" available as "USB" gives "USB, Jack".
        /// </summary>
        private static void PrintText(IEnumerable<Common.Preferences.Preferences.Audio.PrefAudioDeviceInfo> devs, Dictionary<string, AudioDeviceViewModel> avail, ContentElementWrapper dst)
        {
            dst.UpdateValue(string.Join(", ", devs.ToEnumerableWithNullCheck().Select(s => s.Name ?? avail.GetValueOrDefault(s.Id)?.Name ?? s.Id)));
        }

        /// <summary>
        /// Devices that share an Id collapse into one entry: the first active one, or the first one
        /// if none is active.
        /// </summary>
        private static void CreateDict(IEnumerable<AudioDeviceViewModel> e, out Dictionary<string, AudioDeviceViewModel> dst)
        {
            dst = e.ToSafeDictionary(d => d.Id, v => v.FirstOrDefault(f => f.IsActive) ?? v.First());
        }
        #endregion
    }
}
