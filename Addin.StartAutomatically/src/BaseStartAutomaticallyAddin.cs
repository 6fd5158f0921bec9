/*
 * Reads a JSON configuration string on load, records an analytics event when automatic start is
 * on, and passes the flag to the platform's run-on-startup setting, while unloading does nothing.
 * Subclasses only supply the configuration control.
 */
using System.Threading.Tasks;
using IXRIRIX.Common.Addin;
using IXRIRIX.Common.Analytics;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Utils;

namespace Addin.StartAutomatically
{
	public abstract class BaseStartAutomaticallyAddin : AddinBase
    {
        #region 常量定义

        protected const string AddinDescription = "Automatic start";
        protected const string AddinId = "StartAutomaticallyAddin";

        #endregion

        public BaseStartAutomaticallyAddin() : base(AddinId, AddinDescription)
        {

        }

        #region 抽象方法

        public abstract override IAddinConfigControl CreateConfigControl();

        #endregion
        public override Task Unload()
        {
            return Task.CompletedTask;
        }

        public override Task Load(string cfg)
        {
            // An empty config string returns early, leaving the platform's startup setting as it
            // was.
            if (cfg.IsNullOrEmpty())
            {
                return Task.CompletedTask;
            }

            var config = Configuration.Load(cfg);
            if (config.StartAutomatically)
            {
                Analyst.Current.TrackEvent(
                    "Addin.StartAutomatically",
                    DictionaryUtils.CreateStringDictionaryAndAdd("Enabled", config.StartAutomatically.ToString()));
            }
            // This is called with false too, so a saved false turns run-on-startup off rather than
            // being skipped.
            Platform.Current.EnabledRunOnStartup(config.StartAutomatically);

            return Task.CompletedTask;
        }

    }
}
