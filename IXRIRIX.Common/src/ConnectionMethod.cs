namespace IXRIRIX.Common
{
    // How the client reaches the XSI back end; ProviderHub maps each to a provider id.
    public enum ConnectionMethod
    {
        Client,
        Http,
        Cti,
        UcOne
    }
}
