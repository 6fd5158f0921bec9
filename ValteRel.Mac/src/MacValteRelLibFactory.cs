/*
 * Builds a new MacValteRelLib, with its own native SDK, for each events object passed in.
 */
namespace ValteRel.Mac
{
    public class MacValteRelLibFactory : ValteRel.IValteRelLibFactory
    {
        public ValteRel.IValteRelLib CreateValteRelLib(ValteRel.IValteRelEvents events)
        {
            return new MacValteRelLib(events);
        }
    }
}
