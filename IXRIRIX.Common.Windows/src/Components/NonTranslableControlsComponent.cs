using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using IXRIRIX.Common.Windows.Misc.NonTranslatableControls;

namespace IXRIRIX.Common.Windows.Components
{
    // Records, per control of a form, whether its text is UI text to translate or data to leave as it is.
    public class NonTranslableControlsComponent : Component
    {
        private readonly Dictionary<Control, TranslatableState> _states = new Dictionary<Control, TranslatableState>();

        public NonTranslableControlsComponent(IContainer container)
        {
            container?.Add(this);
        }

        public void SetTranslatable(Control control, TranslatableState state)
        {
            if (control != null)
                _states[control] = state;
        }

        public TranslatableState GetTranslatable(Control control)
        {
            return control != null && _states.TryGetValue(control, out var state) ? state : TranslatableState.NotSet;
        }

        // A GetTranslatableInfoDelegate over the recorded states; a not translatable control stops the walk into its children.
        public TranslatableInfo GetTranslatableInfo(IComponent c, out bool stop)
        {
            var state = GetTranslatable(c as Control);
            stop = state == TranslatableState.NotTranslatable;
            return new TranslatableInfo { State = state };
        }
    }
}
