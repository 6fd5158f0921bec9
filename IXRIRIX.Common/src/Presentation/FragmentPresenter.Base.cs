using System;

namespace IXRIRIX.Common.Presentation
{
    // Presenter of one fragment inside a view; attaching follows the Fragment property.
    public abstract class FragmentPresenter : IFragmentPresenter, ViewModelWithLifecycle.IOwner
    {
        private IFragment _fragment;
        private IView _view;

        protected FragmentPresenter(IViewPresenter parent)
        {
            Parent = parent;
        }

        public IViewPresenter Parent { get; }

        public IFragment Fragment
        {
            get => _fragment;
            set
            {
                if (ReferenceEquals(_fragment, value))
                {
                    return;
                }

                if (_fragment != null)
                {
                    if (_view != null)
                    {
                        _view.StateChanged -= ViewOnStateChanged;
                        _view = null;
                    }
                    OnDetachFragment();
                }

                _fragment = value;

                if (_fragment != null)
                {
                    OnAttachFragment();
                    _view = Parent?.View;
                    if (_view != null)
                    {
                        _view.StateChanged += ViewOnStateChanged;
                        if (_view.State != null)
                        {
                            OnParentViewStateChanged(_view.State);
                        }
                    }
                }
            }
        }

        protected StateObject ParentViewState => Parent?.View?.State;

        private void ViewOnStateChanged(object sender, System.EventArgs e)
        {
            OnParentViewStateChanged(ParentViewState);
        }

        protected virtual void OnAttachFragment()
        {
        }

        protected virtual void OnDetachFragment()
        {
        }

        protected virtual void OnParentViewStateChanged(StateObject state)
        {
        }
    }
}
