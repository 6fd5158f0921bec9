namespace Device.Xsi.Client {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public class CommonInstantRoomSettings {
        private bool endSessionOnOwnerExitField;
        
        private bool endSessionOnOwnerExitFieldSpecified;
        
        private bool ownerRequiredField;
        
        private bool ownerRequiredFieldSpecified;
        
        private CollaborateRoomAttendeeNotification attendeeNotificationField;
        
        private bool attendeeNotificationFieldSpecified;

        public bool endSessionOnOwnerExit {
            get {
                return this.endSessionOnOwnerExitField;
            }
            set {
                this.endSessionOnOwnerExitField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool endSessionOnOwnerExitSpecified {
            get {
                return this.endSessionOnOwnerExitFieldSpecified;
            }
            set {
                this.endSessionOnOwnerExitFieldSpecified = value;
            }
        }
        
        public bool ownerRequired {
            get {
                return this.ownerRequiredField;
            }
            set {
                this.ownerRequiredField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ownerRequiredSpecified {
            get {
                return this.ownerRequiredFieldSpecified;
            }
            set {
                this.ownerRequiredFieldSpecified = value;
            }
        }
        
        public CollaborateRoomAttendeeNotification attendeeNotification {
            get {
                return this.attendeeNotificationField;
            }
            set {
                this.attendeeNotificationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool attendeeNotificationSpecified {
            get {
                return this.attendeeNotificationFieldSpecified;
            }
            set {
                this.attendeeNotificationFieldSpecified = value;
            }
        }
    }
}
