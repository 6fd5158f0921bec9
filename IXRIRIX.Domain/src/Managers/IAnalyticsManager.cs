namespace IXRIRIX.Domain.Managers
{
    public interface IAnalyticsManager
    {
    }
}
