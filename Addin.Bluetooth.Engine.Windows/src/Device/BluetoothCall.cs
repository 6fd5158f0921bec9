/*
 * Models a call reported over Bluetooth: it stores the entry it was built from and offers fewer
 * actions than the base call.
 */
using Addin.Bluetooth.Engine.Windows.Device.HFP.Commands;
using IXRIRIX.Common;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;

namespace Addin.Bluetooth.Engine.Windows.Device
{
    internal class BluetoothCall : Call
    {
        protected internal BluetoothCall(ITelephonyFeature feature, CallUpdateInfo info)
            : base(feature, info)
        {
            this.ClccEntry = (ClccCommand.Entry) info.Data;
        }

        public ClccCommand.Entry ClccEntry { get; }

        /// <summary>
        /// Clears the Answer, Reject and Swap flags from what the base allows, so these actions are
        /// never offered for this call.
        /// </summary>
        public override CallAction Actions => base.Actions & ~CallAction.Answer & ~CallAction.Reject & ~CallAction.Swap;
    }
}
