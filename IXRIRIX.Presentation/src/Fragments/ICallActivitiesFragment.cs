using IXRIRIX.Common.Presentation;

namespace IXRIRIX.Presentation.Fragments
{
    // Marks the view that hosts the presenter raising CRM activities for calls.
    public interface ICallActivitiesFragment : IFragment
    {
    }
}
