using System.Collections.Generic;

namespace IXRIRIX.Common.Presentation
{
    // A view model is active while at least one owner holds it: the first Activate calls
    // InnerActivate and the last Deactivate calls InnerDeactivate.
    public abstract class ViewModelWithLifecycle : ViewModel
    {
        public interface IOwner
        {
        }

        private readonly HashSet<IOwner> _owners = new HashSet<IOwner>();

        public bool IsActive
        {
            get
            {
                lock (_owners) return _owners.Count > 0;
            }
        }

        public void Activate(IOwner owner)
        {
            bool first;
            lock (_owners)
            {
                first = _owners.Add(owner) && _owners.Count == 1;
            }
            if (first)
            {
                InnerActivate();
            }
        }

        public void Deactivate(IOwner owner)
        {
            bool last;
            lock (_owners)
            {
                last = _owners.Remove(owner) && _owners.Count == 0;
            }
            if (last)
            {
                InnerDeactivate();
            }
        }

        protected void ExecuteIfActivated(System.Action action)
        {
            if (IsActive)
            {
                action();
            }
        }

        protected virtual void InnerActivate()
        {
        }

        protected virtual void InnerDeactivate()
        {
        }
    }
}
