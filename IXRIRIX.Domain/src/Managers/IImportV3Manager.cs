namespace IXRIRIX.Domain.Managers
{
    public interface IImportV3Manager
    {
    }
}
