using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Windows.Attributes;

namespace IXRIRIX.Common.Windows.Components
{
    // Translates the texts of the form whose designer container holds it, once the form is shown,
    // skipping controls that a NonTranslableControlsComponent of the same container marks as not translatable.
    public class TranslatableFormComponent : Component
    {
        private readonly IContainer _container;

        public TranslatableFormComponent(IContainer container)
        {
            _container = container;
            container?.Add(this);
            System.Windows.Forms.Application.Idle += OnIdle;
        }

        private void OnIdle(object sender, System.EventArgs e)
        {
            // The form that owns the designer container is the one whose field holds it.
            var form = System.Windows.Forms.Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType()
                .GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .Any(fi => typeof(IContainer).IsAssignableFrom(fi.FieldType) && ReferenceEquals(fi.GetValue(f), _container)));
            if (form == null)
                return;

            System.Windows.Forms.Application.Idle -= OnIdle;
            var text = form.Text;
            if (Translate(ref text))
                form.Text = text;
            TranslateChildren(form);
        }

        private void TranslateChildren(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                if (c.GetType().GetCustomAttributes(typeof(NonTranslatableControlAttribute), true).Length > 0)
                    continue;

                var state = TranslatableState.NotSet;
                var stop = false;
                foreach (var d in Handlers())
                {
                    var info = d(c, out var s);
                    stop |= s;
                    if (info != null && info.State != TranslatableState.NotSet)
                        state = info.State;
                }

                if (state != TranslatableState.NotTranslatable && !(c is TextBoxBase) && !string.IsNullOrEmpty(c.Text))
                {
                    var text = c.Text;
                    if (Translate(ref text))
                        c.Text = text;
                }

                if (!stop)
                    TranslateChildren(c);
            }
        }

        private IEnumerable<GetTranslatableInfoDelegate> Handlers()
        {
            foreach (var n in _container?.Components.OfType<NonTranslableControlsComponent>() ?? Enumerable.Empty<NonTranslableControlsComponent>())
                yield return n.GetTranslatableInfo;
        }

        private static bool Translate(ref string text)
        {
            return Translator.Default.Translate(ref text, text.Contains("&"));
        }

        protected override void Dispose(bool disposing)
        {
            System.Windows.Forms.Application.Idle -= OnIdle;
            base.Dispose(disposing);
        }
    }
}
