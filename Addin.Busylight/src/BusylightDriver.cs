/*
 * Wraps one Busylight SDK instance and tracks whether a lamp is attached. Connect creates the SDK
 * object, listens for its BusyLightChanged notifications and derives the attached state, whose
 * setter raises AttachedChanged only when the value changes. The color methods forward to the SDK
 * and do nothing while no instance exists, as after Disconnect.
 */
using System;
using System.Drawing;
using global::Busylight;
using IXRIRIX.Common.Logging;

namespace Addin.Busylight
{
    internal class BusylightDriver
    {
        /// <summary>
        /// Null before Connect and after Disconnect; every lamp command checks it.
        /// </summary>
        private SDK _busylight;
        /// <summary>
        /// Starts as Unknown, the enum default, so the first Connect always raises AttachedChanged.
        /// </summary>
        private AttachedState _atachedState;

        public void Connect()
        {
            Logger.Trace("Busylight connect");
            _busylight = new SDK();

            _busylight.BusyLightChanged += BusylightOnBusyLightChanged;
            
            AtachedState = IsDriverDetached ?
                AttachedState.Detached : AttachedState.Attached;
            
        }

        public event EventHandler AttachedChanged;

        public AttachedState AtachedState
        {
            get { return _atachedState; }

            set
            {
                // Repeated SDK notifications with the same result do not re-fire AttachedChanged.
                if (value != _atachedState)
                {
                    _atachedState = value;
                    AttachedChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        private bool IsDriverDetached
        {
            get
            {
                if (_busylight == null)
                {
                    return true;
                }

                // With an SDK object present, the lamp counts as detached only when all three DPI
                // values are zero.
                return _busylight.DPI_Sensivity==0 &&
                       _busylight.DPI_Timeout==0 &&
                       _busylight.DPI_Triggertime == 0;

            }
        }

        private void UpdateAttachedState()
        {
            AtachedState = IsDriverDetached ?
                 AttachedState.Detached : AttachedState.Attached;
        }

        private void BusylightOnBusyLightChanged(object sender, EventArgs e)
        {
            UpdateAttachedState();
        }

        public void Disconnect()
        {
            Logger.Trace("Busylight disconnect");
            // The attached state is left as is, so AttachedState keeps its last value.
            _busylight?.Terminate();
            _busylight = null;
        }

        public void SetColor(Color c)
        {
            Logger.Trace($"c: {c}");
            _busylight?.Light(c.R, c.B, c.G);
        }

        public void Blink(Color c, int interval)
        {
            Logger.Trace($"c: {c}, interval: {interval}");
            // The same interval is passed for both timing arguments.
            _busylight?.Blink(c.R, c.B, c.G, interval, interval);
        }

        public void LampOff()
        {
            Logger.Trace("");
            _busylight?.Light(BusylightColor.Off);
        }

        public void Pulse(Color c)
        {
            Logger.Trace($"c: {c}");
            _busylight?.Pulse(c.R, c.B, c.G);
        }
    }
}
