namespace IXRIRIX.Presentation.Services
{
    /// <summary>
    /// If a Viewmodel is inherited from ViewModelBase, it can subscribe to the
    /// shell global timer. For more accurate timer operations, the viewmodel
    /// can access the timer values.
    /// </summary>
    public interface IGlobalTimerService
    {
        /// <summary>
        /// A handler may subscribe at several intervals; Unsubscribe removes one interval and
        /// UnsubscribeAll removes every one.
        /// </summary>
        void Subscribe(IGlobalTimerHandler handler, int intervalMs);
        void Unsubscribe(IGlobalTimerHandler handler, int intervalMs);
        void UnsubscribeAll(IGlobalTimerHandler handler);
    }
}
