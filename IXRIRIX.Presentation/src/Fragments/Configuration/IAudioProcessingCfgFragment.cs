/*
 * Declares a fragment with three write-only option lists: echo cancellation, auto gain and noise
 * reduction. Each list has a matching string selection that callers read and set.
 */
using IXRIRIX.Common.Presentation;

namespace IXRIRIX.Presentation.Fragments.Configuration
{
    public interface IAudioProcessingCfgFragment : IFragment
    {
        EnumViewModel[] AvailableEchoCancellations { set; }
        EnumViewModel[] AvailableAutoGains { set; }
        EnumViewModel[] AvailableNoiseReductions { set; }
        string SelectedEchoCancellation { get; set; }
        string SelectedAutoGain { get; set; }
        string SelectedNoiseReduction { get; set; }
    }
}
