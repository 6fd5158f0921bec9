using System.Threading.Tasks;
using IXRIRIX.Common.Addin;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.Fragments.Configuration;

namespace IXRIRIX.Presentation.FragmentPresenters.Configuration
{
    // Shows the configuration control of one add-in and keeps its string in the add-in's blob entry.
    public class AddinCfgFragmentPresenter : FragmentPresenter<IAddinCfgFragment>, ICfgFragmentPresenter
    {
        public AddinCfgFragmentPresenter(IViewPresenter parent) : base(parent)
        {
        }

        public IAddin Addin { get; set; }

        public Task LoadFrom(ConfigurationBlob cfg)
        {
            var control = Fragment.ConfigControl ?? (Fragment.ConfigControl = Addin.CreateConfigControl());
            if (control != null && cfg.Addins.TryGetValue(Addin.Id, out var blob))
                control.LoadConfig(blob.Configuration);
            return Task.CompletedTask;
        }

        public Task SaveTo(ConfigurationBlob cfg)
        {
            var control = Fragment.ConfigControl;
            if (control != null && cfg.Addins.TryGetValue(Addin.Id, out var blob))
                blob.Configuration = control.SaveConfig();
            return Task.CompletedTask;
        }

        protected override void OnDetachFragment()
        {
            base.OnDetachFragment();
            Fragment.ConfigControl?.Destroy();
            Fragment.ConfigControl = null;
        }
    }
}
