// Stand-in for ValteRel.Windows.WindowsValteRelLibFactory (native Windows SIP SDK): creates the stand-in engine.
namespace ValteRel.Windows
{
    public class WindowsValteRelLibFactory : IValteRelLibFactory
    {
        public IValteRelLib CreateValteRelLib(IValteRelEvents events)
        {
            return new WindowsValteRelLib(events);
        }
    }
}
