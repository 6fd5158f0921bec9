namespace IXRIRIX.Common.Presentation
{
    // A part of a view that presenters drive; the view presenter calls Attached once its presenters are set.
    public interface IFragment
    {
        void Attached();

        void Detached();
    }
}
