namespace IXRIRIX.Common.Graphics.Default
{
    public class DefaultFont : IFont
    {
        public DefaultFont(string family, string style, float size)
        {
            Family = family;
            Style = style;
            Size = size;
        }

        public float Size { get; }
        public string Family { get; }
        public string Style { get; }
    }
}
