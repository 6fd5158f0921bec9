// Stand-in for the native Windows SIP engine: keeps the client's callbacks; no SIP traffic.
namespace ValteRel.Windows
{
    public class WindowsValteRelLib : IValteRelLib
    {
        private readonly IValteRelEvents _events;

        public WindowsValteRelLib(IValteRelEvents events)
        {
            _events = events;
        }
    }
}
