using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Device.Xsi.Client
{
    using System.Xml;
    using System.Xml.Schema;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schema.broadsoft.com/xsi")]
    public class CallLogsEntries {
        
        private int startIndexField;
        
        private bool startIndexFieldSpecified;
        
        private int numberOfRecordsField;
        
        private bool numberOfRecordsFieldSpecified;

        private CallLogsEntry[] callLogsEntryField;
        
        public int startIndex {
            get {
                return this.startIndexField;
            }
            set {
                this.startIndexField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool startIndexSpecified {
            get {
                return this.startIndexFieldSpecified;
            }
            set {
                this.startIndexFieldSpecified = value;
            }
        }
        
        public int numberOfRecords {
            get {
                return this.numberOfRecordsField;
            }
            set {
                this.numberOfRecordsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool numberOfRecordsSpecified {
            get {
                return this.numberOfRecordsFieldSpecified;
            }
            set {
                this.numberOfRecordsFieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("callLogsEntry")]
        public CallLogsEntry[] callLogsEntry {
            get {
                return this.callLogsEntryField;
            }
            set {
                this.callLogsEntryField = value;
            }
        }
    }
}
