namespace IXRIRIX.Common.Presentation
{
    public interface IViewPresenter
    {
        // Setting the view binds presenters to it and to its fragments.
        IView View { get; set; }
    }
}
