/*
 * Declares a fragment that receives the supported codecs write-only and exposes the selected ones
 * as strings.
 */
using IXRIRIX.Common.Presentation;

namespace IXRIRIX.Presentation.Fragments.Configuration
{
    public interface IAudioCodecsCfgFragment : IFragment
    {
        string[] SelectedCodecs { get; set; }
        EnumViewModel[] SupportedCodecs { set; }
    }
}
