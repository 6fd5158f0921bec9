namespace Device.Xsi.Client {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schema.broadsoft.com/xsi")]
    public class BroadWorksMobilityCallAnchoringPolicy {
        private bool enableCallAnchoringField;
        
        private bool enableCallAnchoringFieldSpecified;
        
        private TimeSchedule timeScheduleField;
        
        private HolidaySchedule holidayScheduleField;

        public bool enableCallAnchoring {
            get {
                return this.enableCallAnchoringField;
            }
            set {
                this.enableCallAnchoringField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool enableCallAnchoringSpecified {
            get {
                return this.enableCallAnchoringFieldSpecified;
            }
            set {
                this.enableCallAnchoringFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public TimeSchedule timeSchedule {
            get {
                return this.timeScheduleField;
            }
            set {
                this.timeScheduleField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public HolidaySchedule holidaySchedule {
            get {
                return this.holidayScheduleField;
            }
            set {
                this.holidayScheduleField = value;
            }
        }
    }
}
