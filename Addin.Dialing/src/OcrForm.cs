/*
 * Shows a borderless, always-on-top window centred on the mouse while Ctrl and Shift are both
 * held. A 500 ms timer moves the window when the mouse has moved, then captures the screen beneath
 * it with the window hidden. It runs OCR off the UI thread and shows any number found in a
 * clickable label over where it was read. Clicking the label raises MakeCall, and Number holds the
 * latest result for the handler.
 */
extern alias windows;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Addin.Dialing.Properties;
using IXRIRIX.Common.Windows;
using System.Drawing;
using IXRIRIX.Common.Windows.Native;
using windows::IXRIRIX.Common.Windows.Utils;
using windows::IXRIRIX.Common.Windows.Controls;
using windows::IXRIRIX.Common.Windows.Extensions;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Graphics.Default.Extensions;

namespace Addin.Dialing;

public class OcrForm : Form
{
    /// <summary>
    /// Pixels the window centre must move before a new capture runs. It is also the width of the
    /// visible frame drawn by Padding.
    /// </summary>
    private const float MouseTreshold = 2f;
    private readonly Ocr _ocr;
    private Rectangle _lastLocation;
    private System.ComponentModel.IContainer components;
    private FontScalingLabel fontScalingLabel1;
    private System.Windows.Forms.Timer ocrTimer;
    private Panel panel1;

    public OcrForm()
    {
        InitializeComponent();
        _ocr = new Ocr(BaseDialingAddin.TessDataFolder);
    }

    // Capture stops when the token is cancelled.
    public void StartCapture(CancellationToken token = default)
    {
        ocrTimer.Enabled = true;
        // Cancellation may fire on another thread, so stopping is routed through
        // UiContext.Execute. The default token never cancels, so capture then runs until
        // StopCapture.
        token.Register(() => UiContext.Execute(StopCapture));
    }

    public void StopCapture()
    {
        ocrTimer.Enabled = false;
    }

    private async void OcrTimer_Tick(object sender, EventArgs e)
    {
        var ctrlPressed = (ModifierKeys & Keys.Control) == Keys.Control;
        var shiftPressed = (ModifierKeys & Keys.Shift) == Keys.Shift;

        if (ctrlPressed && shiftPressed)
        {
            if (!Visible)
            {
                ShowNoActivate();
                Invalidate();
            }

            // Target bounds centre the window on the cursor at its current size.
            var rect = new Rectangle(MousePosition.X - Width / 2, MousePosition.Y - Height / 2, Width, Height);
            var center1 = _lastLocation.GetCenter();
            var center2 = rect.GetCenter();
            var distance = Math.Sqrt(Math.Pow(center1.X - center2.X, 2) + Math.Pow(center1.Y - center2.Y, 2));
            if (distance > MouseTreshold)
            {
                Console.WriteLine($"Distance {distance}");
                fontScalingLabel1.Visible = false;
                User32.SetWindowPos(Handle, IntPtr.Zero, rect.Left, rect.Top, rect.Width, rect.Height,
                    User32.SetWindowPosFlags.SWP_NOACTIVATE | User32.SetWindowPosFlags.SWP_NOZORDER);
                // The handler is async void, so the timer is stopped across the await to keep
                // ticks from starting overlapping OCR runs.
                ocrTimer.Stop();
                await DoIteration();
                // This overwrites the bounds DoIteration stored, so the next distance test uses
                // the rectangle requested here.
                _lastLocation = rect;
                ocrTimer.Start();
            }
        }
        else
        {
            Hide();
        }
    }

    private async Task DoIteration()
    {
        var hState = User32.GetThreadDpiAwarenessContext();
        // -3 is the Win32 per-monitor DPI awareness context, so GetWindowRect returns physical
        // pixels that match the screenshot. The previous context is restored after capture.
        User32.SetThreadDpiAwarenessContext(-3);
        RECT rect = default;
        User32.GetWindowRect(Handle, out rect);

        var bounds = (Rectangle)rect;
        if (bounds.Width <= 0 || bounds.Height <= 0) return;

        // The window is made fully transparent during capture so it does not appear in its own
        // screenshot.
        Opacity = 0;
        var screenShot = ScreenshotUtils.TakeScreenshot(bounds);
        User32.SetThreadDpiAwarenessContext(hState);
        Opacity = 1;

        var result = await Task.Run(() => _ocr.ExtractNumber(screenShot));

        Number = result?.Number;
        if (result?.Number != null)
        {
            // Ratio of captured physical size to client size. For example, a 300x75 capture of a
            // 200x50 client gives 1.5 on each axis.
            var scaleFactor = new SizeF(
                (float)bounds.Width / ClientRectangle.Width,
                (float)bounds.Height / ClientRectangle.Height
            );
            var rect2 = Rectangle.Round(result.Rectangle.Downscale(scaleFactor));
            var lmargin = 10;
            var rmargin = 10;
            // Widens the box by 10 on each side and at top and bottom, so the label grows 20 in
            // each dimension.
            var rect3 = new Rectangle(rect2.Left - lmargin, rect2.Top - rmargin, rect2.Width + lmargin + rmargin,
                rect2.Height + lmargin + rmargin);
            fontScalingLabel1.Visible = true;
            fontScalingLabel1.Bounds = rect3;
            fontScalingLabel1.Text = result.Number.DialString;
            _lastLocation = bounds;
            // The frame is removed while the cursor is over the label and kept otherwise.
            var padding = RectangleToScreen(rect3).Contains(MousePosition) ? 0 : (int)MouseTreshold;
            Padding = new Padding(padding);
        }
        else
        {
            fontScalingLabel1.Visible = false;
            Padding = new Padding((int)MouseTreshold);
        }
    }

    public PreparedNumber Number { get; private set; }

    private void ShowNoActivate()
    {
        const int SW_SHOWNOACTIVATE = 4;
        // Shows the window without taking focus, so the window under the cursor stays active.
        User32.ShowWindow(Handle, SW_SHOWNOACTIVATE);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }

        base.Dispose(disposing);
        // The OCR engine is released after the form's own components.
        _ocr?.Dispose();
    }

    private void OcrForm_Load(object sender, EventArgs e)
    {
    }

    public event EventHandler MakeCall;

    private void FontScalingLabel1_Click(object sender, EventArgs e)
    {
        MakeCall?.Invoke(this, e);
    }

    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        ocrTimer = new System.Windows.Forms.Timer(components);
        fontScalingLabel1 = new FontScalingLabel();
        panel1 = new Panel();
        panel1.SuspendLayout();
        SuspendLayout();
        // 
        // ocrTimer
        // 
        ocrTimer.Interval = 500;
        ocrTimer.Tick += OcrTimer_Tick;
        // 
        // fontScalingLabel1
        // 
        fontScalingLabel1.Alignment = StringAlignment.Center;
        fontScalingLabel1.BackColor = Color.Cornsilk;
        fontScalingLabel1.Cursor = Cursors.Hand;
        fontScalingLabel1.Font = new Font("Segoe UI Semibold", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
        fontScalingLabel1.ForeColor = Color.Black;
        fontScalingLabel1.LineAlignment = StringAlignment.Center;
        fontScalingLabel1.Location = new Point(37, 15);
        fontScalingLabel1.Name = "fontScalingLabel1";
        fontScalingLabel1.Size = new Size(102, 23);
        fontScalingLabel1.TabIndex = 1;
        fontScalingLabel1.Text = "fontScalingLabel1";
        fontScalingLabel1.Visible = false;
        fontScalingLabel1.Click += FontScalingLabel1_Click;
        // 
        // panel1
        // 
        panel1.BackColor = Color.Magenta;
        panel1.Controls.Add(fontScalingLabel1);
        panel1.Dock = DockStyle.Fill;
        panel1.Location = new Point(0, 0);
        panel1.Name = "panel1";
        panel1.Size = new Size(200, 50);
        panel1.TabIndex = 2;
        // 
        // OcrForm
        // 
        AutoScaleDimensions = new SizeF(96F, 96F);
        AutoScaleMode = AutoScaleMode.Dpi;
        BackColor = Color.Orange;
        ClientSize = new Size(200, 50);
        Controls.Add(panel1);
        FormBorderStyle = FormBorderStyle.None;
        Name = "OcrForm";
        ShowIcon = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.Manual;
        Text = "OcrForm";
        TopMost = true;
        TransparencyKey = Color.Magenta;
        Load += OcrForm_Load;
        panel1.ResumeLayout(false);
        ResumeLayout(false);
    }
}
