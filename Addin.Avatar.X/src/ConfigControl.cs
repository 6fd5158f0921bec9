/*
 * Offers a settings panel with a single "Use Gravatar" checkbox and maps its state to and from the
 * Enabled flag of a serialized Configuration. The constructor builds the wrapped checkbox,
 * LoadConfig parses a config string into it, and SaveConfig serializes its current value back.
 * Load attaches it to the host window, and CreateContent lists it under a "Public image service"
 * section.
 */
using IXRIRIX.Common.Addin;
using IXRIRIX.Common.X.Addin;
using IXRIRIX.Common.X.ConfigContent;
using IXRIRIX.Common.X.Extensions;

namespace Addin.Avatar.X
{
    internal class ConfigControl : XBaseAddinConfigControl
    {
        private readonly ContentElementWrapper _checkBox;

        public ConfigControl()
        {
            _checkBox = ContentElement.CreateWithNewId("CheckBox")
                                      .WithTitle("Use Gravatar", true)
                                      .CreateWrapper();
        }

        public override string SaveConfig()
        {
            return new Configuration { Enabled = _checkBox.RetrieveValue<bool>(false) }.Save();
        }

        public override void LoadConfig(string config)
        {
            var cfg = Configuration.Load(config);
            _checkBox.UpdateValue(cfg.Enabled);
        }

        public override void Load(MyWebWindow.WebWindow parent)
        {
            base.Load(parent);
            // The wrapper is given the same parent window the base control was loaded with.
            _checkBox.Parent = parent;
        }

        public override Content[] CreateContent()
        {
            return new[]
                   {
                       new Content("Public image service",
                                   new[]
                                   {
                                       _checkBox.Element
                                   })
                   };
        }
    }
}
