namespace IXRIRIX.Domain.Managers
{
    // The last few distinct numbers of the call history.
    public interface IRecentCallsManager : ICallHistoryProvider
    {
    }
}
