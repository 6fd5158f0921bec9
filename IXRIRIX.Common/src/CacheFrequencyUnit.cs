namespace IXRIRIX.Common
{
    // HourHourly is the old whole-hour unit, read back as MinutesHourly.
    public enum CacheFrequencyUnit
    {
        unknown,
        Seconds,
        Minutes,
        MinutesHourly,
        HourHourly
    }
}
