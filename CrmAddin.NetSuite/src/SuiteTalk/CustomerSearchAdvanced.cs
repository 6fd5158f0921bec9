using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalk {
	[GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
	[DebuggerStepThrough]
	[XmlType(Namespace = "urn:relationships_2024_2.lists.webservices.netsuite.com")]
	public class CustomerSearchAdvanced : SearchRecord {
		private CustomerSearch criteriaField;

		private CustomerSearchRow columnsField;

		private string savedSearchIdField;

		private string savedSearchScriptIdField;

		[XmlElement]
		public CustomerSearch criteria {
			get {
				return criteriaField;
			}
			set {
				criteriaField = value;
			}
		}

		[XmlElement]
		public CustomerSearchRow columns {
			get {
				return columnsField;
			}
			set {
				columnsField = value;
			}
		}

		[XmlAttribute]
		public string savedSearchId {
			get {
				return savedSearchIdField;
			}
			set {
				savedSearchIdField = value;
			}
		}

		[XmlAttribute]
		public string savedSearchScriptId {
			get {
				return savedSearchScriptIdField;
			}
			set {
				savedSearchScriptIdField = value;
			}
		}
	}
}
