/*
 * Declares a fragment that is given language options write-only, with a selection callers read and
 * set.
 */
using IXRIRIX.Common.Presentation;

namespace IXRIRIX.Presentation.Fragments.Configuration
{
    public interface ILanguageCfgFragment : IFragment
    {
        string SelectedLanguage { get; set; }
        EnumViewModel[] Languages { set; }
    }
}
