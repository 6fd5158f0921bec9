/*
 * Shows a borderless, topmost overlay over a target window's region, draws an orange outline
 * around that region, and places call, hang-up and dismiss buttons to its right. Button clicks are
 * passed on as events. Change records the target handle, bounds and number, shows the window
 * without activating it, then resizes it. The SizeChanged handlers keep the button panel pinned to
 * the right edge and the window width in step with the panel. Magenta is both the back colour and
 * the transparency key, so the cleared background is see-through.
 */
using System;
using System.Windows.Forms;
using IXRIRIX.Common;
using IXRIRIX.Common.Analytics;
using IXRIRIX.Common.Windows.Native;
using IXRIRIX.Common.Extensions;
using System.Drawing.Drawing2D;

namespace Addin.Dialing
{
   public partial class FocusDialingForm : Form
   {

      public FocusDialingForm()
      {
         InitializeComponent();
      }

      public event EventHandler MakeCall;
      public event EventHandler Hangup;
      public event EventHandler Dismiss;

      public IntPtr TargetHandle { get; private set; }
      public string Tel { get; private set; }

      public void HideWindow()
      {
         Hide();
      }

      public bool IsHangupEnabled
      {
         get
         {
            return hangupButton.Enabled;
         }
         set
         {
            hangupButton.Enabled = value;
         }
      }

      public void Change(IntPtr targetHandle, System.Drawing.Rectangle bounds, string tel)
      {
         TargetHandle = targetHandle;
         Tel = tel;
         TargetBounds = bounds;

         if (!Visible)
         {
            // This is shown through Win32 rather than Show() so the target keeps focus.
            // SetWindowPos then only makes the window topmost and leaves geometry to AdjustSize.
            User32.ShowWindow(Handle, 4); // SW_SHOWNOACTIVATE
            User32.SetWindowPos(Handle, User32.HWND_TOPMOST, 0, 0, 0, 0, User32.SetWindowPosFlags.SWP_NOSIZE | User32.SetWindowPosFlags.SWP_NOMOVE | User32.SetWindowPosFlags.SWP_NOACTIVATE);
         }

         AdjustSize();
      }

      private void AdjustSize()
      {
         // Empty bounds mean no target is recorded yet, so the window is left as it is.
         if (TargetBounds.IsEmpty)
         {
            return;
         }

         // Uses the taller of target and panel so the buttons are never clipped. For example, a
         // target 300 wide and 20 tall with a 72 by 24 panel gives a window 372 wide and 24 tall.
         var height = TargetBounds.Height > controlTableLayoutPanel.Height ? TargetBounds.Height : controlTableLayoutPanel.Height;

         User32.SetWindowPos(Handle, User32.HWND_TOPMOST, TargetBounds.Left, TargetBounds.Top, TargetBounds.Width + controlTableLayoutPanel.Width, height, User32.SetWindowPosFlags.SWP_NOACTIVATE);

         // Repaints so the outline follows the new target size.
         Invalidate();
      }

      public System.Drawing.Rectangle TargetBounds { get; private set; }

      public bool IsHangupVisible
      {
         get
         {
            return hangupButton.Visible;
         }
         set
         {
            hangupButton.Visible = value;
         }
      }

      private void FocusDialingForm_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
      {
         using (var pen = new System.Drawing.Pen(System.Drawing.Color.Orange, 2) { Alignment = PenAlignment.Inset })
         {
            // Clearing to the transparency key leaves only the outline and panel visible.
            e.Graphics.Clear(BackColor);
            // Sized to TargetBounds, not the client area, so the outline frames the target alone.
            e.Graphics.DrawRectangle(pen, new System.Drawing.Rectangle(ClientRectangle.X, ClientRectangle.Y, TargetBounds.Width, TargetBounds.Height));

         }
      }

      private void ControlPanel_Paint(object sender, PaintEventArgs e)
      {
      }

      private void MakeCallButton_Click(object sender, EventArgs e)
      {
         Analyst.Current.TrackEvent("Dialing.Focus.Dialed");
         MakeCall.Raise(this);
      }

      private void HangupButton_Click(object sender, EventArgs e)
      {
         Hangup.Raise(this);
      }

      private void DismissButton_Click(object sender, EventArgs e)
      {
         Dismiss.Raise(this);
      }

      private void FocusDialingForm_Load(object sender, EventArgs e)
      {

      }

      private void controlTableLayoutPanel_Paint(object sender, PaintEventArgs e)
      {
         using (var pen = new System.Drawing.Pen(System.Drawing.Color.Orange, 2) { Alignment = PenAlignment.Inset })
         {
            e.Graphics.DrawRectangle(pen, controlTableLayoutPanel.ClientRectangle);

         }
      }

      private void PositionControlTable()
      {
         var r = this.ClientSize;
         // Pins the panel to the top right. For example, a client width of 381 and a panel width
         // of 72 give x = 309.
         this.controlTableLayoutPanel.Location = new System.Drawing.Point(r.Width - controlTableLayoutPanel.Width, 0);
      }

      private void controlTableLayoutPanel_SizeChanged(object sender, EventArgs e)
      {
         // The panel auto-sizes, for example when hang-up visibility changes. The panel is
         // re-pinned, then the window width is recomputed.
         PositionControlTable();

         AdjustSize();
      }

      private void FocusDialingForm_SizeChanged(object sender, EventArgs e)
      {
         PositionControlTable(); 
      }
   }
}
