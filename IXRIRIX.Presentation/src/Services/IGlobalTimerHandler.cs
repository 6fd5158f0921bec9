namespace IXRIRIX.Presentation.Services
{
    /// <summary>
    /// A data context may register to the GlobalTimerService. Implementing this interface.
    /// </summary>
    public interface IGlobalTimerHandler
    {
        /// <summary>
        /// interval is the subscribed period in ms; iteration counts the ticks delivered at that
        /// interval.
        /// </summary>
        void HandleTimer(int interval, long iteration);
    }
}
