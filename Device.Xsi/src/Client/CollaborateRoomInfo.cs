namespace Device.Xsi.Client {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://schema.broadsoft.com/xsi", IsNullable=false)]
    public class CollaborateRoomInfo {
        private string nameField;
        
        private CollaborateRoomType roomTypeField;
        
        private bool roomTypeFieldSpecified;
        
        private string roomIdField;
        
        private bool endSessionOnOwnerExitField;
        
        private bool endSessionOnOwnerExitFieldSpecified;
        
        private bool ownerRequiredField;
        
        private bool ownerRequiredFieldSpecified;
        
        private CollaborateRoomAttendeeNotification attendeeNotificationField;
        
        private bool attendeeNotificationFieldSpecified;
        
        private CollaborateRoomSchedule roomScheduleField;
        
        private CollaborateInstantRoomDuration instantRoomDurationField;

        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        public CollaborateRoomType roomType {
            get {
                return this.roomTypeField;
            }
            set {
                this.roomTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool roomTypeSpecified {
            get {
                return this.roomTypeFieldSpecified;
            }
            set {
                this.roomTypeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="token")]
        public string roomId {
            get {
                return this.roomIdField;
            }
            set {
                this.roomIdField = value;
            }
        }
        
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
        
        public CollaborateRoomSchedule roomSchedule {
            get {
                return this.roomScheduleField;
            }
            set {
                this.roomScheduleField = value;
            }
        }
        
        public CollaborateInstantRoomDuration instantRoomDuration {
            get {
                return this.instantRoomDurationField;
            }
            set {
                this.instantRoomDurationField = value;
            }
        }
    }
}
