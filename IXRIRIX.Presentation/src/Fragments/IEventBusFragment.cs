/*
 * View that receives event bus messages and returns, for each one, whether it handled it.
 */
namespace IXRIRIX.Presentation.Fragments
{
    using IXRIRIX.Common.Presentation;
    using IXRIRIX.Presentation.Services.EventBusMessages;

    public interface IEventBusFragment : IFragment
    {
        bool HandleEventBusMessage(IEventBusMessage obj);
    }
}
