using System;

namespace IXRIRIX.Common.CrmAddin;

/// <summary>
/// Basic diary appointment info used
/// to detect contacts availbility
/// for external lookups
/// </summary>
public class AppointmentRecord : AddinRecord
{
    public DateTimeOffset Start { get; set; }
    public DateTimeOffset End { get; set; }

    /// <summary>
    /// Derived on every read, so it is negative if End is set before Start. For example, Start
    /// 09:00 and End 10:30 gives 1:30.
    /// </summary>
    public TimeSpan Duration { get => this.End - this.Start; }

    public string Subject { get; set; }
    public AvailabilityState Availability { get; set; }
    public AppointmentRecord(ICrmAddin crmAddin, string id) : base(crmAddin, id)
    {
    }
}
