/*
 * Base class for add-in configuration controls: subclasses must load and save their config as a
 * string and build the content array, while Disable, Destroy and Load do nothing unless
 * overridden.
 */
using MyWebWindow;
using IXRIRIX.Common.Addin;
using IXRIRIX.Common.X.ConfigContent;

namespace IXRIRIX.Common.X.Addin
{
    public abstract class XBaseAddinConfigControl : IXAddinConfigControl
    {

        public abstract void LoadConfig(string config);

        public abstract string SaveConfig();

        public abstract Content[] CreateContent();

        public virtual void Disable()
        {

        }

        public virtual void Destroy()
        {

        }

        public virtual void Load(WebWindow parent)
        {
        }
    }

    /// <summary>
    /// Adds content creation and a Load step that receives the hosting WebWindow to the general
    /// add-in config control contract.
    /// </summary>
    public interface IXAddinConfigControl : IAddinConfigControl
    {
        Content[] CreateContent();
        void Load(WebWindow parent);
    }
}
