using System;
using System.Collections.Generic;
using System.Linq;

namespace IXRIRIX.Common.Presentation
{
    // Binds a view, and each fragment it hosts, to the presenters the factory makes for the fragment's interfaces.
    public class ViewPresenter : IViewPresenter
    {
        private readonly IPresenterFactory _presenterFactory;
        private readonly Dictionary<IFragment, IFragmentPresenter[]> _presenters = new Dictionary<IFragment, IFragmentPresenter[]>();
        private IView _view;

        public ViewPresenter(IPresenterFactory presenterFactory)
        {
            _presenterFactory = presenterFactory;
        }

        public IView View
        {
            get => _view;
            set
            {
                if (ReferenceEquals(_view, value))
                {
                    return;
                }

                Unbind();
                _view = value;
                if (_view == null)
                {
                    return;
                }

                _view.FragmentAdded += ViewOnFragmentAdded;
                _view.FragmentRemoved += ViewOnFragmentRemoved;
                _view.Gone += ViewOnGone;
                AddFragment(_view as IFragment);
                foreach (var fragment in _view.Fragments ?? Enumerable.Empty<IFragment>())
                {
                    AddFragment(fragment);
                }
            }
        }

        private void AddFragment(IFragment fragment)
        {
            if (fragment == null || _presenters.ContainsKey(fragment))
            {
                return;
            }

            var presenters = _presenterFactory.CreateFragmentPresenters(this, fragment.GetType());
            _presenters[fragment] = presenters;
            foreach (var presenter in presenters)
            {
                presenter.Fragment = fragment;
            }
            fragment.Attached();
        }

        private void RemoveFragment(IFragment fragment)
        {
            if (fragment == null || !_presenters.TryGetValue(fragment, out var presenters))
            {
                return;
            }

            _presenters.Remove(fragment);
            foreach (var presenter in presenters)
            {
                presenter.Fragment = null;
            }
            fragment.Detached();
        }

        private void Unbind()
        {
            if (_view == null)
            {
                return;
            }

            _view.FragmentAdded -= ViewOnFragmentAdded;
            _view.FragmentRemoved -= ViewOnFragmentRemoved;
            _view.Gone -= ViewOnGone;
            foreach (var fragment in _presenters.Keys.ToArray())
            {
                RemoveFragment(fragment);
            }
        }

        private void ViewOnFragmentAdded(object sender, FragmentEventArgs e) => AddFragment(e.Fragment);

        private void ViewOnFragmentRemoved(object sender, FragmentEventArgs e) => RemoveFragment(e.Fragment);

        private void ViewOnGone(object sender, System.EventArgs e) => View = null;
    }
}
