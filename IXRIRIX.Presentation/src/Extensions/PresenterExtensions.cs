/*
 * Internal class with no members.
 */
using IXRIRIX.Common.Presentation;

namespace IXRIRIX.Presentation.Extensions
{
    class PresenterExtensions
    {
    }
}
