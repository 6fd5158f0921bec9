namespace IXRIRIX.Common.Branding
{
    // How a [Brandable] value is adapted after loading; None takes it as it is.
    public enum BrandingModifiers
    {
        None,
        BestImage,
        Optional,
        WithFallback,
        Highlighted,
        Information,
        ToLight,
        LowRes,
        Scale1dot5,
        Buffer
    }
}
