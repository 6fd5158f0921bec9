using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using IXRIRIX.Common.Graphics.Default.Extensions;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.Windows.Utils
{
    public static class PopulationUtils
    {
        // Replaces the panel's content with one button per CRM action (its icon, else its text); a
        // click calls onClick with the action. A null hover colour or font keeps the panel's own.
        public static void PopulateVPanelWithCrmActionsCombinedButton(Control panel, CrmAddinActionViewModel[] actions, Color backColor,
            Color? hoverColor, Font font, Action<CrmAddinActionViewModel> onClick, ToolTip toolTip)
        {
            panel.SuspendLayout();
            foreach (var old in panel.Controls.OfType<Control>().ToArray())
                old.Dispose();
            panel.Controls.Clear();

            foreach (var action in actions)
            {
                var image = action.Icon?.ToImage();
                var label = new Label
                {
                    AutoSize = image == null,
                    Size = image?.Size ?? Size.Empty,
                    Image = image,
                    Text = image == null ? action.TranslatedFullDisplayText : string.Empty,
                    BackColor = backColor,
                    Font = font ?? panel.Font,
                    Cursor = Cursors.Hand,
                    Margin = new Padding(2),
                    Tag = action,
                };
                if (hoverColor.HasValue)
                {
                    label.MouseEnter += (s, e) => label.BackColor = hoverColor.Value;
                    label.MouseLeave += (s, e) => label.BackColor = backColor;
                }

                label.Click += (s, e) => onClick?.Invoke(action);
                toolTip?.SetToolTip(label, action.TranslatedToolTip ?? action.TranslatedFullDisplayText);
                panel.Controls.Add(label);
            }

            panel.ResumeLayout();
        }
    }
}
