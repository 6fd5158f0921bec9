namespace IXRIRIX.Common.Branding
{
    // Branding keys, named for [Brandable(nameof(...))].
    public static class BrandingStrings
    {
        public const string AboutLogoImage = nameof(AboutLogoImage);
        public const string ProductNameString = nameof(ProductNameString);
    }
}
