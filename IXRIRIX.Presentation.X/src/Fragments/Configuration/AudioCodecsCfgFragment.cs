using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using MyWebWindow;
using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.X.ConfigContent;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Presentation.Fragments.Configuration;
using IXRIRIX.Presentation.ViewModels;
using IXRIRIX.Presentation.X.Views;

namespace IXRIRIX.Presentation.X.Fragments.Configuration
{
    [ConfigFragment(ConfigFragmentType.AudioCodecs)]
    public class AudioCodecsCfgFragment : BaseCfgFragment, IAudioCodecsCfgFragment
    {
        // One checkbox per supported codec; the wrapper's Tag holds the codec's value.
        private ContentElementWrapper[] _checkBoxes = new ContentElementWrapper[0];

        public AudioCodecsCfgFragment(BaseView parent)
            : base(parent, ConfigFragmentType.AudioCodecs)
        {
        }

        public override void SetLoaded()
        {
            base.SetLoaded();
            _checkBoxes.ForEach(f => f.Parent = (WebWindow)Parent);
        }

        public override Content[] CreateContent()
        {
            return new[] { new Content("Audio codecs".Translate(), _checkBoxes.Select(s => s.Element)) };
        }

        public EnumViewModel[] SupportedCodecs
        {
            set
            {
                _checkBoxes = value.ToEnumerableWithNullCheck().Select(s =>
                {
                    var checkBox = ContentElement.CreateWithNewId("CheckBox")
                        .WithTitle(s.TranslatedDescription, false)
                        .CreateWrapper();
                    checkBox.Tag = s.StringValue;
                    return checkBox;
                }).ToArray();
            }
        }

        public string[] SelectedCodecs
        {
            get => _checkBoxes.Where(w => w.BoolValue).Select(s => (string)s.Tag).ToArray();
            set
            {
                var selected = new HashSet<string>(value ?? new string[0]);
                _checkBoxes.ForEach(f => f.BoolValue = selected.Contains((string)f.Tag));
            }
        }
    }
}
