/*
 * Shows the language choices and persists the chosen one. On attach it builds the list and
 * preselects the language stored under "Misc.Language"; SaveTo writes the selection back there,
 * and LoadFrom does nothing.
 */
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Preferences;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.Fragments.Configuration;

namespace IXRIRIX.Presentation.FragmentPresenters.Configuration;

public class LanguageCfgFragmentPresenter : FragmentPresenter<ILanguageCfgFragment>, ICfgFragmentPresenter,
    ViewModelWithLifecycle.IOwner
{
    public LanguageCfgFragmentPresenter(IViewPresenter parent) : base(parent)
    {
    }

    /// <summary>
    /// Only these languages pass the enum filter; the three fixed entries are inserted separately.
    /// </summary>
    private static readonly Language[] AvailableLanguages =
    [
        Language.AmericanEnglish
    ];

    protected override void OnAttachFragment()
    {
        base.OnAttachFragment();

        // AutoDetect is given as the fallback value when converting the stored string.
        var lang = Preferences.Default.GetString("Misc.Language").ToSafeEnum(Language.AutoDetect);

        // The sorted list holds only the available languages.
        var langs = EnumViewModel.FromEnum<Language>(language => AvailableLanguages.Contains(language))
            .OrderBy(o => o.TranslatedDescription)
            .ToList();

        // Each entry is inserted at index 0, so the final order is AutoDetect, English, EnglishUK,
        // then the sorted available languages.
        langs.Insert(0, new EnumViewModel(Language.EnglishUK));
        langs.Insert(0, new EnumViewModel(Language.English));
        langs.Insert(0, new EnumViewModel(Language.AutoDetect));
        
        var enumViewModels = langs.ToArray();
        
        Fragment.Languages = enumViewModels;

        // A stored language that isn't in the list selects the first entry, AutoDetect.
        Fragment.SelectedLanguage =
            (enumViewModels.FirstOrDefault(f => lang == (Language)f.Value) ?? enumViewModels.First()).StringValue;
    }

    public Task LoadFrom(ConfigurationBlob cfg)
    {
        return Task.CompletedTask;
    }

    public Task SaveTo(ConfigurationBlob cfg)
    {
        // Stored as the enum name, with AutoDetect as the fallback when converting the selection.
        Preferences.Default.SetString("Misc.Language",
            Fragment.SelectedLanguage.ToSafeEnum(Language.AutoDetect).ToString());

        return Task.CompletedTask;
    }
}
