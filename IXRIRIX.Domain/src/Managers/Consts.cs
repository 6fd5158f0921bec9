/*
 * Shared text markers that open and close an image tag.
 */
namespace IXRIRIX.Domain.Managers
{
    internal static class Consts
    {
        public const string ImageTagBegin = @"[IMG]";
        public const string ImageTagEnd = @"[/IMG]";
    }
}
