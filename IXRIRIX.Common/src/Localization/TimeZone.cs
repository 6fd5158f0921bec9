/*
 * Holds a time zone's identifiers and GMT offset. Subtracting two zones gives the absolute offset
 * gap, for example +2 minus -3 gives 5.
 */
using System;

namespace IXRIRIX.Common.Localization;

public class TimeZone
{
    public TimeZone(float offset)
    {
        GmtOffset = offset;
    }

    public string ID { get; set; }
    public string Code { get; set; }
    public string Name { get; set; }
    public float GmtOffset { get; set; }
                
    public static float operator -(TimeZone t1, TimeZone t2)
    {
        return Math.Abs(t1.GmtOffset - t2.GmtOffset);
    }
}
