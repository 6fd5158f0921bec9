 
/*
 * Callbacks for notifications keyed by id: added with state, a named value updated, and removed.
 */
namespace IXRIRIX.Presentation.X.Fragments.Notifications 
{
    public interface INotificationHandler
    {
        void HandleAdded(uint id, object state); 
        void HandleUpdate(uint id, string name, object value);
        void HandleRemoved(uint id);
    }
}
