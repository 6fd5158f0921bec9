/*
 * Named width choices for content. The enum only names them and gives no sizes.
 */
namespace IXRIRIX.Common.X
{
    public enum XContentWidth
    {
        Normal,
        Small,
        Large,
        Full,
    }
}
