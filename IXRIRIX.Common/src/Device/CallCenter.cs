using System.Threading.Tasks;
using IXRIRIX.Common.Contacts;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Device.Features;

namespace IXRIRIX.Common.Device
{
    /// <summary>
    /// Beinhaltet Informationen über ein Call Center.
    /// </summary>
    public abstract class CallCenter
    {
        /// <summary>
        /// Übergeordnetes <see cref="IAgentFeature"/> Objekt
        /// </summary>
        public IAgentFeature Parent { get; }

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="CallCenter"/> Klasse.
        /// </summary>
        protected CallCenter(IAgentFeature parent, string id)
        {
            // Parent must not be null, since Monitor, Unmonitor, Join and Unjoin all delegate to
            // it.
            Parent = parent;
            // Id is fixed at construction, while the other properties are set later by subclasses
            // through protected setters.
            Id = id;
        }

        /// <summary>
        /// Gibt Informationen über das Call Center als Zeichenfolge aus.
        /// </summary>
        [VerboseDescription]
        public override string ToString()
        {
            // Null Name or Extension turns into empty text here, because string concatenation
            // treats null as empty.
            return "id: " + Id + ", name: " + Name + ", ext: " + Extension;
        }

        /// <summary>
        /// Betriebsebene des Call Centers.
        /// </summary>
        public CallCenterLevel Level { get; protected set; }

        /// <summary>
        /// ID des Call Centers.
        /// </summary>
        public string Id { get; }

        /// <summary>
        /// Nebenstellenrufnummer des Call Centers.
        /// </summary>
        public string Extension { get; protected set; }

        /// <summary>
        /// interne Bezeichnung des Call Centers.
        /// </summary>
        public string Name { get; protected set; }

        /// <summary>
        /// Liste der Supervisoren Informationen.
        /// </summary>
        public Contact[] Supervisors { get; protected set; }

        /// <summary>
        /// Rufnummer der Supervisorenbetreuung.
        /// </summary>
        public string PhoneNumber { get; protected set; }

        /// <summary>
        /// Flag, ob der Agent sich selbst vom Call Center abmelden darf.
        /// </summary>
        public bool IsLogOffAllowed { get; protected set; }

        /// <summary>
        /// Liste der verfügbaren Nachbereitungen.
        /// </summary>
        public Outcome[] Outcomes { get; protected set; }

        /// <summary>
        /// Liste der Ausgehenden Rufnummern .
        /// </summary>
        public OutgoingNumber[] OutgoingNumbers { get; protected set; }

        /// <summary>
        /// Standardnachbereitung.
        /// </summary>
        public Outcome DefaultOutcome { get; protected set; }

        /// <summary>
        /// Beendet die Überwachung des Call Centers.
        /// </summary>
        public Task Unmonitor()
        {
            // Each action only forwards this instance to the owning feature and returns its task
            // without waiting on it; errors surface when the caller awaits.
            return Parent.Unmonitor(this);
        }

        /// <summary>
        /// Startet die Überwachung des Call Centers.
        /// </summary>
        public Task Monitor()
        {
            return Parent.Monitor(this);
        }

        /// <summary>
        /// Tritt dem Call Center bei.
        /// </summary>
        public Task Join()
        {
            // Joining and monitoring are separate calls on the feature, so one does not start the
            // other here.
            return Parent.Join(this);
        }

        /// <summary>
        /// Verlässt das Call Center.
        /// </summary>
        public Task Unjoin()
        {
            return Parent.Unjoin(this);
        }
    }
}
