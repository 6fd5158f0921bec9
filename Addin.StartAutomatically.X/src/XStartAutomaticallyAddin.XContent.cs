/*
 * Builds the settings panel for automatic start: one checkbox shown under an "Application load"
 * section. On load, the config string is parsed into a Configuration and its flag is copied into
 * the checkbox. On save, a fresh Configuration is built from the checkbox state and serialized.
 */
using System;
using MyWebWindow;
using IXRIRIX.Common.Addin;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.X.Addin;
using IXRIRIX.Common.X.Content;
using IXRIRIX.Common.X.Content.Wrappers;

namespace Addin.StartAutomatically.X
{
    public partial class XStartAutomaticallyAddin : BaseStartAutomaticallyAddin
    {
        public partial class ConfigControl : XBaseAddinConfigControl
        {
            public override XContent[] CreateContent()
            {
                return new[] {
                    new XContent((String)(TranslatedString)"Application load", new[] {_checkBox.CreateElement()})
                };
            }

            public ConfigControl()
            {
                // The checkbox is created once here and reused by content creation, attach,
                // detach, load and save.
                _checkBox = new DxCheckBoxWrapper {Title = "Start automatically"};
            }

            public override void AttachElements(WebWindow parent)
            {
                _checkBox.Attach(parent);
            }

            public override void DetachElements(WebWindow parent)
            {
                _checkBox.Detach(parent);
            }

            public override void LoadConfig(String config)
            {
                _cfg = Configuration.Load(config);
                _checkBox.Checked = _cfg.StartAutomatically;
            }

            public override String SaveConfig()
            {
                // Serializes a new Configuration rather than _cfg, with only StartAutomatically
                // set on it.
                return new Configuration {StartAutomatically = _checkBox.Checked}.Save();
            }
        }

        public override IAddinConfigControl CreateConfigControl()
        {
            return new ConfigControl();
        }
    }
}
