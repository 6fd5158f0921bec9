/*
 * Abstract base for action data that fixes its action type at construction.
 */
namespace IXRIRIX.Common.Addin.Events {
    public abstract class ActionInfo {
        protected ActionInfo(ActionType actionType) => ActionType = actionType;
        public ActionType ActionType { get; }
    }
}
