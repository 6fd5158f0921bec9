/*
 * Base class for Bluetooth addins that supplies their settings UI: each config request builds a
 * new XConfigControl bound to this addin.
 */
using IXRIRIX.AddinHost;
using IXRIRIX.Common.Addin;

namespace Addin.Bluetooth.X
{
    public abstract class BaseXBluetoothAddin : BaseBluetoothAddin
    {
        public BaseXBluetoothAddin(IAddinHost addinHost, IBluetoothEngine engine)
            : base(addinHost, engine)
        {
        }

        public override IAddinConfigControl CreateConfigControl()
        {
            return new XConfigControl(this);
        }
    }
}
