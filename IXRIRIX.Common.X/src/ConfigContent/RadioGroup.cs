/*
 * Makes a set of toggleable content elements act like radio buttons. When any member is toggled
 * on, every other member is set to false and has its toggle raised, so at most one stays on.
 */
using System.Collections.Generic;
using System.Linq;

namespace IXRIRIX.Common.X.ConfigContent
{
    public class RadioGroup
    {
        private readonly HashSet<ContentElementWrapper> _elements = new HashSet<ContentElementWrapper>();

        public RadioGroup()
        {
        }

        public void Add(ContentElementWrapper e)
        {
            // A duplicate Add returns early, so the same element never gets two handlers.
            if (!_elements.Add(e))
            {
                return;
            }

            e.Toggle += (sender, args) =>
            {
                // Toggling off changes nothing else, so all members can end up off.
                if (args.Value)
                {
                    foreach (var element in _elements.Where(w => w != e))
                    {
                        element.BoolValue = false;
                        element.RaiseCheckboxToggle();
                    }
                }
            };
        }
    }
}
