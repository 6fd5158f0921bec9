namespace IXRIRIX.Presentation.EventArgs
{
    /// <summary>
    /// Async request to load profile settings; it carries no data.
    /// </summary>
    public class FetchProfileSettingsAsyncEventArgs : AsyncEventArgs
    {
        public FetchProfileSettingsAsyncEventArgs()
        {
        }
    }
}
