namespace IXRIRIX.Domain.Managers
{
    public interface IPreferencesManager
    {
    }
}
