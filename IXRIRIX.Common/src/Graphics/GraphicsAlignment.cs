namespace IXRIRIX.Common.Graphics
{
    public enum GraphicsAlignment
    {
        Near = 0,
        Center = 1,
        Far = 2
    }
}
