using System;

namespace IXRIRIX.Common.Presentation
{
    public interface IViewFactory
    {
        IView CreateView(string role);

        IView CreateView(Type type);

        T CreateView<T>() where T : IView;

        Type GetViewTypeByRole(string role);
    }
}
