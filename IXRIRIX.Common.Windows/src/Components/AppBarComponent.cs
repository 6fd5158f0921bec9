using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace IXRIRIX.Common.Windows.Components
{
    // Docks its owner form to one edge of the screen's working area (app bar mode) and puts it back on undock.
    public class AppBarComponent : Component
    {
        public enum AppBarEdges
        {
            Left,
            Top,
            Right,
            Bottom
        }

        private Rectangle _undockedBounds;

        public AppBarComponent(IContainer container)
        {
            container?.Add(this);
        }

        public Form Owner { get; set; }

        public bool IsAppbarMode { get; private set; }

        public void Dock(AppBarEdges edge)
        {
            if (Owner == null)
                return;

            if (!IsAppbarMode)
                _undockedBounds = Owner.Bounds;

            var area = Screen.FromControl(Owner).WorkingArea;
            var w = _undockedBounds.Width;
            var h = _undockedBounds.Height;
            switch (edge)
            {
                case AppBarEdges.Left:
                    Owner.Bounds = new Rectangle(area.Left, area.Top, w, area.Height);
                    break;
                case AppBarEdges.Right:
                    Owner.Bounds = new Rectangle(area.Right - w, area.Top, w, area.Height);
                    break;
                case AppBarEdges.Top:
                    Owner.Bounds = new Rectangle(area.Left, area.Top, area.Width, h);
                    break;
                default:
                    Owner.Bounds = new Rectangle(area.Left, area.Bottom - h, area.Width, h);
                    break;
            }

            IsAppbarMode = true;
        }

        public void Undock()
        {
            if (!IsAppbarMode)
                return;

            IsAppbarMode = false;
            if (Owner != null && !Owner.IsDisposed)
                Owner.Bounds = _undockedBounds;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Undock();
            base.Dispose(disposing);
        }
    }
}
