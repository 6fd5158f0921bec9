/*
 * Loads and saves five preview window settings, each under its own configuration key. Load
 * converts each stored text with ToSafe and a fallback: true for the three notification switches
 * and for always-on-top, and 10 for the window TTL. Save writes every value back with ToString, so
 * a TTL of 10 is stored as "10".
 */
using System.Threading.Tasks;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.Fragments.Configuration;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common;

namespace IXRIRIX.Presentation.FragmentPresenters.Configuration
{
    public class PreviewCfgFragmentPresenter : FragmentPresenter<IPreviewCfgFragment>, ICfgFragmentPresenter
    {
        public PreviewCfgFragmentPresenter(IViewPresenter parent) : base(parent) {}

        public Task LoadFrom(ConfigurationBlob cfg)
        {
            Fragment.ShowPreviewForCallNotifications = cfg.Items.GetValueOrDefault("ConfigurationItems.ShowPreviewForCallNotifications").ToSafe<bool>(true);
            Fragment.ShowPreviewForMissedCalls = cfg.Items.GetValueOrDefault("ConfigurationItems.ShowPreviewForMissedCalls").ToSafe<bool>(true);
            Fragment.ShowPreviewForMessageNotifications = cfg.Items.GetValueOrDefault("ConfigurationItems.ShowPreviewForMessageNotifications")
                .ToSafe<bool>(true);
            // Type inference from the fallback 10 makes this an int conversion.
            Fragment.PreviewWindowTtl = cfg.Items.GetValueOrDefault("ConfigurationItems.PreviewWindowTtl").ToSafe(10);
            // The key is "PreviewWindowAlwaysOnTop" while the fragment property is just
            // AlwaysOnTop. Load and save must use the same key.
            Fragment.AlwaysOnTop = cfg.Items.GetValueOrDefault("ConfigurationItems.PreviewWindowAlwaysOnTop").ToSafe(true);

            return Task.CompletedTask;
        }

        public Task SaveTo(ConfigurationBlob cfg)
        {
            cfg.Items["ConfigurationItems.ShowPreviewForCallNotifications"] = Fragment.ShowPreviewForCallNotifications.ToString();
            cfg.Items["ConfigurationItems.ShowPreviewForMessageNotifications"] = Fragment.ShowPreviewForMessageNotifications.ToString();
            cfg.Items["ConfigurationItems.ShowPreviewForMissedCalls"] = Fragment.ShowPreviewForMissedCalls.ToString();
            cfg.Items["ConfigurationItems.PreviewWindowTtl"] = Fragment.PreviewWindowTtl.ToString();
            cfg.Items["ConfigurationItems.PreviewWindowAlwaysOnTop"] = Fragment.AlwaysOnTop.ToString();
            return Task.CompletedTask;
        }
    }
}
