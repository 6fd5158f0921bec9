using System;

namespace IXRIRIX.Common.Presentation
{
    public interface IPresenterFactory
    {
        // Every presenter whose fragment interface the given fragment type implements.
        IFragmentPresenter[] CreateFragmentPresenters(IViewPresenter parent, Type fragmentType);
    }
}
