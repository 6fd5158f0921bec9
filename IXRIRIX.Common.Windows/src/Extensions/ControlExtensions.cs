using System;
using System.Threading;
using System.Windows.Forms;

namespace IXRIRIX.Common.Windows.Extensions
{
    public static class ControlExtensions
    {
        // Runs the action on the control's UI thread, inline when already there.
        public static void SmartInvoke(this Control control, Action action)
        {
            if (control.InvokeRequired)
            {
                control.Invoke(action);
            }
            else
            {
                action();
            }
        }

        // Queues the action behind the UI thread's pending messages (layout included); works before the handle exists.
        public static void Post(this Control control, Action action)
        {
            if (control.IsHandleCreated)
            {
                control.BeginInvoke(action);
            }
            else if (SynchronizationContext.Current != null)
            {
                SynchronizationContext.Current.Post(_ => action(), null);
            }
            else
            {
                action();
            }
        }

        // Appends a row holding the controls, one per column (null leaves a cell empty).
        public static void AddRowControls(this TableLayoutPanel panel, RowStyle style, Control[] controls)
        {
            var row = panel.RowCount;
            panel.RowCount = row + 1;
            panel.RowStyles.Add(style);
            for (var col = 0; col < controls.Length; col++)
            {
                if (controls[col] != null)
                    panel.Controls.Add(controls[col], col, row);
            }
        }

        // Appends a row whose one control spans every column.
        public static void AddRow(this TableLayoutPanel panel, RowStyle style, Control control)
        {
            panel.AddRowControls(style, new[] { control });
            panel.SetColumnSpan(control, Math.Max(1, panel.ColumnCount));
        }

        // Removes the row's controls and style and moves the rows below it up by one.
        public static void RemoveRow(this TableLayoutPanel panel, int row)
        {
            panel.SuspendLayout();
            for (var col = 0; col < panel.ColumnCount; col++)
            {
                var c = panel.GetControlFromPosition(col, row);
                if (c != null)
                    panel.Controls.Remove(c);
            }

            for (var r = row + 1; r < panel.RowCount; r++)
            {
                for (var col = 0; col < panel.ColumnCount; col++)
                {
                    var c = panel.GetControlFromPosition(col, r);
                    if (c != null)
                        panel.SetRow(c, r - 1);
                }
            }

            if (row < panel.RowStyles.Count)
                panel.RowStyles.RemoveAt(row);
            panel.RowCount = Math.Max(0, panel.RowCount - 1);
            panel.ResumeLayout();
        }

        // Margins scaled by the per-pixel factors; a growing control fills its cell's width.
        public static void ApplySizingRules(this Control control, int scaleX, int scaleY, bool grow)
        {
            control.Margin = new Padding(3 * scaleX, 4 * scaleY, 10 * scaleX, 4 * scaleY);
            control.Anchor = grow ? AnchorStyles.Left | AnchorStyles.Right : AnchorStyles.Left;
        }
    }
}
