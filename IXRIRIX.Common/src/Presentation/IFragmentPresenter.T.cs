namespace IXRIRIX.Common.Presentation
{
    public interface IFragmentPresenter<T> : IFragmentPresenter where T : IFragment
    {
        new T Fragment { get; set; }
    }
}
