namespace IXRIRIX.Presentation.X.Misc
{
    // The factory the settings pages use; the program sets its platform's factory at start.
    public static class CrmContentProviderFactory
    {
        public static ICrmContentProviderFactory Default { get; set; } = new XNewCrmContentProviderFactory();
    }
}
