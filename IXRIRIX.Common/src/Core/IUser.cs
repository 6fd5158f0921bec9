/*
 * Declares an obsolete interface with one member for requesting an availability. Its attribute
 * message steers callers to another interface.
 */
using System;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Extensibility.WebServer;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.StateMachine;
using IXRIRIX.Common.Utility;

namespace IXRIRIX.Common.Core {
    [Obsolete("Please use the IAddingHost instead")]
    public interface IUser {
        void RequestAvailability(Availability availability);
    }
}
