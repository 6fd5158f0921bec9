namespace IXRIRIX.Common.Presentation
{
    public interface IFragmentPresenter
    {
        // Setting a fragment attaches the presenter to it; null detaches it.
        IFragment Fragment { get; set; }
    }
}
