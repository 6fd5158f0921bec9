using System;
using System.Collections.Generic;

namespace IXRIRIX.Common.Presentation
{
    public interface IView
    {
        StateObject State { get; set; }

        event EventHandler StateChanged;

        // The sub-fragments the view hosts from the start; later ones come through FragmentAdded.
        IEnumerable<IFragment> Fragments { get; }

        event EventHandler<FragmentEventArgs> FragmentAdded;

        event EventHandler<FragmentEventArgs> FragmentRemoved;

        event EventHandler Gone;

        void SaveVisualState(Dictionary<string, string> dict);

        void LoadVisualState(Dictionary<string, string> dict);
    }
}
