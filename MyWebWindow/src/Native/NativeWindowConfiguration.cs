/*
 * Settings passed to IPlatform.CreateWindow, covering framing, resizing, size limits, title, icon,
 * taskbar and topmost options. Location, MinSize and MaxSize are nullable and null by default.
 */
using System.Drawing;
using MyWebWindow.Extensions;
using MyWebWindow.Misc;

namespace MyWebWindow.Native
{
    public class NativeWindowConfiguration
    {
        public bool ControlBox { get; set; } = true;
        public bool Frameless { get; set; }
        public bool Minimizable { get; set; } = true;
        public bool Maximizable { get; set; } = true;
        public bool Resizable { get; set; } = true;
        public Point? Location { get; set; }
        public Size? MinSize { get; set; }
        public Size? MaxSize { get; set; }
        /// <summary>
        /// Scaled when the object is created, so Platform.Initialize must run first or construction
        /// fails on a null Platform.Current.
        /// </summary>
        public Size Size { get; set; } = new Size(150, 150).ScalingAware();
        public string Title { get; set; } = "Change window title";
        public BufferImage Icon { get; set; }
        public bool ShowInTaskbar { get; set; } = true;
        public bool ShowIcon { get; set; } = true;
        public bool CloseOnEscape { get; set; }
        public bool TopMost { get; set; }
    }
}
