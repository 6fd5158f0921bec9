/*
 * Defines the contract for a meeting-detection engine: Start and Stop control detection, and
 * AvailabilityDetected reports each detected Availability through a read-only event argument.
 */
using System;
using IXRIRIX.Common;

namespace Addin.MeetingDetection
{
    public class AvailabilityDetectedEventArgs:EventArgs
    {
        public Availability Availability { get; }
        public AvailabilityDetectedEventArgs(Availability availability) => Availability = availability;
    }

    public interface IMeetingDetectionEngine
    {
        void Start();
        void Stop();
        event EventHandler<AvailabilityDetectedEventArgs> AvailabilityDetected;
    }
}
