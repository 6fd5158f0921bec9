namespace IXRIRIX.Presentation.Windows
{
    // One pass of a WinForms program's UI; Run returns true when the pass ended for a restart.
    public interface IWindowsApp
    {
        bool Run();
    }
}
