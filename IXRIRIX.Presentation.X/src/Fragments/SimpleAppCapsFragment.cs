using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Presentation.Fragments;

namespace IXRIRIX.Presentation.X.Fragments
{
    // Keeps the application capabilities and whether each is ready, for views that only read them.
    public class SimpleAppCapsFragment : BaseFragment, IAppCapsFragment
    {
        private Dictionary<AppCap, bool> _caps = new Dictionary<AppCap, bool>();

        public event EventHandler CapsChanged;

        public bool this[AppCap cap] => _caps.TryGetValue(cap, out var ready) && ready;

        public void ApplyCaps(ISet<AppCap> cap)
        {
            // As in the tray menu, caps with a positive value start as ready.
            _caps = cap.ToDictionary(d => d, d => (int)d > 0);
            CapsChanged.Raise(this);
        }

        public void HandleCapReady(AppCap cap, bool isReady)
        {
            _caps[cap] = isReady;
            CapsChanged.Raise(this);
        }
    }
}
