/*
 * View that adapts to application capabilities. It is given the whole set at once, then told when
 * a single capability becomes ready or stops being ready.
 */
namespace IXRIRIX.Presentation.Fragments
{
    using System.Collections.Generic;
    using IXRIRIX.Common;
    using IXRIRIX.Common.Presentation;

    public interface IAppCapsFragment : IFragment
    {
        void ApplyCaps(ISet<AppCap> cap);

        void HandleCapReady(AppCap cap, bool isReady);
    }
}
