using System;
using System.Collections.Generic;
using System.Windows.Forms;
using IXRIRIX.Common.Presentation;

namespace IXRIRIX.Presentation.Windows.Views
{
    // Base of the WinForms views: a Form that is an IView; its fragments are the IFragment controls it holds.
    public class FormView : Form, IView
    {
        private StateObject _state;

        public StateObject State
        {
            get => _state;
            set
            {
                _state = value;
                StateChanged?.Invoke(this, System.EventArgs.Empty);
            }
        }

        public event EventHandler StateChanged;

        public event EventHandler<FragmentEventArgs> FragmentAdded;

        public event EventHandler<FragmentEventArgs> FragmentRemoved;

        public event EventHandler Gone;

        public virtual IEnumerable<IFragment> Fragments => FindFragments(this);

        private static IEnumerable<IFragment> FindFragments(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                if (c is IFragment f)
                    yield return f;
                else
                    foreach (var child in FindFragments(c))
                        yield return child;
            }
        }

        // Brings an already shown view to the front again.
        public virtual void ShowAgain()
        {
            Show();
            BringToFront();
            Activate();
        }

        public virtual void SaveVisualState(Dictionary<string, string> dict)
        {
        }

        public virtual void LoadVisualState(Dictionary<string, string> dict)
        {
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            Gone?.Invoke(this, System.EventArgs.Empty);
        }
    }
}
