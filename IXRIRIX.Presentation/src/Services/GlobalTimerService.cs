/*
 * Holds the process-wide timer service, which defaults to DefaultGlobalTimerService and can be
 * replaced.
 */
namespace IXRIRIX.Presentation.Services
{
    public static class GlobalTimerService
    {
        public static IGlobalTimerService Default { get; set; } = new DefaultGlobalTimerService();
    }
}
