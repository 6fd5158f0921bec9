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
    public class EnhancedCallLogsEntries {
        
        private int startIndexField;
        
        private bool startIndexFieldSpecified;
        
        private int numberOfRecordsField;
        
        private bool numberOfRecordsFieldSpecified;
        
        private object[] itemsField;
        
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
        
        [System.Xml.Serialization.XmlElementAttribute("enhancedCallLogsEntry", typeof(EnhancedCallLogsEntry))]
        [System.Xml.Serialization.XmlElementAttribute("enhancedCallLogsExtendedEntry", typeof(EnhancedCallLogsExtendedEntry))]
        public object[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
    }
}
