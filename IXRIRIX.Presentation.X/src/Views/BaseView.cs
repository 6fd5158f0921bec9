/*
 * Base for views that show a web page inside a native window, expose state, title and fragment
 * events, and save and restore window geometry. Both constructors call Initialize, which routes
 * native location, size and key events into the virtual hooks. Geometry goes into a string
 * dictionary through SaveVisualState and comes back through LoadVisualState. Once LoadVisualState
 * has run, IsVisualStateLoaded stays true, and the location and size overrides then post a
 * VisualStateChanged notification. Subclasses supply Fragments, key handling and the attach and
 * detach hooks.
 */
using System;
using System.Collections.Generic;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.X.Presentation;
using IXRIRIX.Presentation.X.Models;
using MyWebWindow;
using MyWebWindow.Native;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Graphics.Primitives;
using IXRIRIX.Common.Graphics.Default.Extensions;
using MyWebWindow.Extensions;
using System.Linq;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Presentation.X.Extensions;

namespace IXRIRIX.Presentation.X.Views
{
    public abstract class BaseView : WebWindow, IView, IFragment
    {
        #region Constructors

        public BaseView(NativeWindowConfiguration cfg = null)
            : base(cfg)
        {
            Initialize();
        }

        public BaseView(INativeWebWindow nativeWebWindow)
            : base(nativeWebWindow)
        {
            Initialize();
        }

        private void Initialize()
        {
            // These handlers call OnVisualStateChanged directly whether or not visual state has
            // been loaded, unlike the OnLocationChanged and OnSizeChanged overrides below.
            NativeWebWindow.LocationChanged += (sender, args) => OnVisualStateChanged();
            NativeWebWindow.SizeChanged += (sender, args) => OnVisualStateChanged();
            NativeWebWindow.KeyEvent += (sender, args) => OnKeyEvent(args);
        }

        #endregion

        #region State
        private StateObject _state;

        public StateObject State
        {
            get { return _state; }
            // Any assignment raises StateChanged, including one that sets the same object again or
            // sets null.
            set { _state = value; OnStateChanged(); }
        }


        public event EventHandler StateChanged;

        #endregion

        #region Title
        public string Title
        {
            get { return NativeWebWindow.Title; }
            set { NativeWebWindow.Title = value; }
        }

        #endregion

        #region IsRoot

        public virtual bool IsRoot
        {
            get { return false; }
        }

        #endregion

        #region Fragment

        public virtual IEnumerable<IFragment> Fragments
        {
            // Views with no child fragments rely on this empty default; views with fragments
            // override it.
            get { return Array.Empty<IFragment>(); }
        }

        public event EventHandler<FragmentEventArgs> FragmentAdded;
        public event EventHandler<FragmentEventArgs> FragmentRemoved;
        public event EventHandler Gone;

        #endregion

        protected virtual void OnStateChanged()
        {
            StateChanged.Raise(this);
        }
        protected void RaiseFragmentRemoved(IFragment fragment)
        {
            // A removal carries no state object, while an added fragment may carry one.
            FragmentRemoved?.Invoke(this, new FragmentEventArgs(fragment, null));
        }
        protected void RaiseFragmentAdded(IFragment fragment, StateObject state = null)
        {
            FragmentAdded?.Invoke(this, new FragmentEventArgs(fragment, state));
        }

        #region Captures



        public override void CaptureConsoleLog()
        {
            this.SendFromCSharp("capture_console_log", true);
        }
        #endregion


        protected override void OnLocationChanged()
        {
            base.OnLocationChanged();
            // Before LoadVisualState has run, the override sends no notification, so moves made
            // while restoring geometry or before it are not reported this way.
            if(IsVisualStateLoaded)
            {
                // The notification is posted rather than raised inline, so handlers run after the
                // native move has finished.
                this.Post(RaiseVisualStateChanged);
            }
        }
        protected override void OnSizeChanged()
        {
            base.OnSizeChanged();
            if(IsVisualStateLoaded)
            {
                this.Post(RaiseVisualStateChanged);
            }
        }
        protected override void OnGone()
        {
            base.OnGone();
            Gone.Raise(this);
        }

        #region ViewCache support
        virtual public void SaveVisualState(Dictionary<string, string> dict)
        {
            // Each value is stored as text and read back by the matching Parse or TryParse call in
            // LoadVisualState, under the same key.
            dict["Size"] = NativeWebWindow.ContentSize.ToUcSize().ToString();
            dict["Location"] = NativeWebWindow.Location.ToUcPointF().ToString();
            dict["IsMaximized"] = NativeWebWindow.IsMaximized.ToString();
        }
        virtual public void LoadVisualState(Dictionary<string, string> dict)
        {
            // The flag is set before the null check, so even an empty restore enables later
            // geometry notifications.
            IsVisualStateLoaded = true;

            // A null dictionary means there is nothing to restore; listeners still get one posted
            // notification.
            if (dict == null)
            {
                this.Post(RaiseVisualStateChanged);
                return;
            }

            string value;

            // A saved maximized state takes precedence and the saved size is skipped. A missing,
            // false or unparsable value falls through to the size branch.
            if (dict.TryGetValue("IsMaximized", out value) && bool.TryParse(value, out bool isMaximized) && isMaximized)
            {
                NativeWebWindow.Maximize();
            }
            else if (dict.TryGetValue("Size", out value))
            {
                NativeWebWindow.ContentSize = UcSizeF.Parse(value).ToSize();
            }

            if (dict.TryGetValue("Location", out value))
            {
                var point = UcPointF.Parse(value).ToPoint();
                // The saved point is applied only if some screen's working area contains it. For
                // example, a location saved on a monitor that is now disconnected is dropped, and
                // the window stays where it is.
                if (Platform.Current.Screens.Any(a => a.WorkingArea.Contains(point)))
                {
                    NativeWebWindow.Location = point;
                }
            }
        }
        #endregion

        public bool IsVisualStateLoaded
        {
            get;
            private set;
        }

        protected virtual void OnKeyEvent(KeyEventArgs args)
        {
        }

        public void RaiseVisualStateChanged()
        {
            OnVisualStateChanged();
        }

        protected virtual void OnVisualStateChanged()
        {
            VisualStateChanged.Raise(this);
        }

        public event EventHandler VisualStateChanged;


        public virtual void Attached()
        {
        }

        public virtual void Detached()
        {
        }

        [Callback("form_resize")]
        protected virtual void OnFormResize(EventData e)
        {
        }

        /// <summary>
        /// Delegates to the shared WebWindow Post extension. The optional delay is passed through
        /// unchanged.
        /// </summary>
        protected void Post(Action action, TimeSpan? when = null)
        {
            IXRIRIX.Common.X.Extensions.WebWindowExtensions.Post(this, action, when);
        }

        protected bool CenterApplied { get; set; }

        /// <summary>
        /// Centers the window on the first call only and returns true then; every later call
        /// returns false and leaves the position alone.
        /// </summary>
        protected bool ApplyCenterLocationOnce()
        {
            if (!CenterApplied)
            {
                this.NativeWebWindow.CenterScreen();
                CenterApplied = true;
                return true;
            }

            return false;
        }
    }
}
