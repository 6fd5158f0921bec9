namespace Device.Xsi.Client {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public class CollaborateRoomSchedule {
        private object itemField;

        [System.Xml.Serialization.XmlElementAttribute("scheduleOneTime", typeof(CollaborateRoomScheduleScheduleOneTime))]
        [System.Xml.Serialization.XmlElementAttribute("scheduleRecurring", typeof(CollaborateRoomScheduleScheduleRecurring))]
        [System.Xml.Serialization.XmlElementAttribute("scheduleReservationless", typeof(CollaborateRoomScheduleScheduleReservationless))]
        public object Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
    }
}
