/*
 * Registers the events add-in under its description and supplies the grid-based ConfigControl,
 * built with the add-in host, as its configuration editor.
 */
using IXRIRIX.AddinHost;
using IXRIRIX.Common.Addin;
using IXRIRIX.Common.Addin.Events;

namespace Addin.Events.X
{
    [AddinDescription("EventsAddin", Description = "Events")]
    public class XEventsAddin : BaseEventsAddin
    {
        public XEventsAddin(IAddinHost addinHost) : base(addinHost)
        {
        }

        public override IAddinConfigControl CreateConfigControl() => new ConfigControl(AddinHost);
    }
}
