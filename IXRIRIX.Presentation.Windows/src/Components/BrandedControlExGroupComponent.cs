using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Windows.Extensions;

namespace IXRIRIX.Presentation.Windows.Components
{
    // Gives the controls put in a group the branded back colour, and the hover colour while the mouse is over them.
    [BrandableProperty(nameof(BackColor), "GeneralBackColor")]
    [BrandableProperty(nameof(HoverColor), "GeneralHoverColor")]
    public class BrandedControlExGroupComponent : Component
    {
        private readonly Dictionary<Control, int> _groups = new Dictionary<Control, int>();

        public BrandedControlExGroupComponent(IContainer container)
        {
            container?.Add(this);
            this.ApplyBranding();
        }

        public Color BackColor { get; set; } = Color.White;

        public Color HoverColor { get; set; } = Color.FromArgb(229, 241, 251);

        public void SetGroupIndex(Control control, int index)
        {
            if (!_groups.ContainsKey(control))
            {
                control.MouseEnter += (s, e) => control.BackColor = HoverColor;
                control.MouseLeave += (s, e) =>
                {
                    if (!control.ClientRectangle.Contains(control.PointToClient(Control.MousePosition)))
                        control.BackColor = BackColor;
                };
            }

            _groups[control] = index;
            control.BackColor = BackColor;
        }
    }
}
