/*
 * Abstract base for these dialing add-ins: it forwards host and engine to its base class and
 * builds its configuration control from that same engine.
 */
using Addin.Dialing.X;
using IXRIRIX.AddinHost;

namespace Addin.Dialing.X
{
    public abstract partial class BaseXDialingAddin : BaseDialingAddin
    {
        protected BaseXDialingAddin(IAddinHost addinHost, IDialingAddinEngine engine) : base(addinHost, engine)
        {

        }

        public override IXRIRIX.Common.Addin.IAddinConfigControl CreateConfigControl()
        {
            return new ConfigControl(this.Engine);
        }
    }
}
