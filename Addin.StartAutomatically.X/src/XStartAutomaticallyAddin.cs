using IXRIRIX.Common.Addin;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Xml;
#if NETSTANDARD2_0
using IXRIRIX.Common.X.Addin;
using IXRIRIX.Common.X.ConfigContent;
using IXRIRIX.Common.X.Extensions;
#endif

namespace Addin.StartAutomatically.X
{
#if NETSTANDARD2_0
    [AddinDescription("StartAutomaticallyAddin", Description = "Automatic start")]
    public class XStartAutomaticallyAddin : BaseStartAutomaticallyAddin
    {
        public override IAddinConfigControl CreateConfigControl()
        {
            return new ConfigControl();
        }

        #region Nested

        public class ConfigControl : XBaseAddinConfigControl
        {
            #region Fields

            private Configuration _cfg;
            private readonly ContentElementWrapper _checkBox;
            #endregion

            public ConfigControl()
            {
                _checkBox = ContentElement.CreateWithNewId("CheckBox").WithTitle("Start automatically", true).CreateWrapper();
            }

            #region Overriden

            public override void LoadConfig(string config)
            {
                _cfg = Configuration.Load(config);

                _checkBox.UpdateValue(_cfg.StartAutomatically);
            }

            public override string SaveConfig()
            {
                var cfg = new Configuration { StartAutomatically = _checkBox.RetrieveValue<bool>(false) };
                return cfg.Save();
            }

            public override void Load(MyWebWindow.WebWindow parent)
            {
                base.Load(parent);
                _checkBox.Parent = parent;
            }

            #endregion Overriden

            public override Content[] CreateContent()
            {
                return new[]
                {
                    new Content((string)(TranslatedString)"Application load", new [] {_checkBox.Element}),
                };
            }
        }
        #endregion
        }
#else
#endif
}
