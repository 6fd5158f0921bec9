using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalk {
	[GeneratedCode("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
	[DebuggerStepThrough]
	[XmlType(Namespace = "urn:relationships_2024_2.lists.webservices.netsuite.com")]
	public class CustomerSearch : SearchRecord {
		private CustomerSearchBasic basicField;

		private ContactSearchBasic contactJoinField;

		private ContactSearchBasic contactPrimaryJoinField;

		private FileSearchBasic fileJoinField;

		private FileSearchBasic hostedPageJoinField;

		private CustomerSearchBasic parentCustomerJoinField;

		private PartnerSearchBasic partnerJoinField;

		private EmployeeSearchBasic salesRepJoinField;

		private CustomerSearchBasic subCustomerJoinField;

		private CustomerSearchBasic topLevelParentJoinField;

		private EmployeeSearchBasic userJoinField;

		[XmlElement]
		public CustomerSearchBasic basic {
			get {
				return basicField;
			}
			set {
				basicField = value;
			}
		}

		[XmlElement]
		public ContactSearchBasic contactJoin {
			get {
				return contactJoinField;
			}
			set {
				contactJoinField = value;
			}
		}

		[XmlElement]
		public ContactSearchBasic contactPrimaryJoin {
			get {
				return contactPrimaryJoinField;
			}
			set {
				contactPrimaryJoinField = value;
			}
		}

		[XmlElement]
		public FileSearchBasic fileJoin {
			get {
				return fileJoinField;
			}
			set {
				fileJoinField = value;
			}
		}

		[XmlElement]
		public FileSearchBasic hostedPageJoin {
			get {
				return hostedPageJoinField;
			}
			set {
				hostedPageJoinField = value;
			}
		}

		[XmlElement]
		public CustomerSearchBasic parentCustomerJoin {
			get {
				return parentCustomerJoinField;
			}
			set {
				parentCustomerJoinField = value;
			}
		}

		[XmlElement]
		public PartnerSearchBasic partnerJoin {
			get {
				return partnerJoinField;
			}
			set {
				partnerJoinField = value;
			}
		}

		[XmlElement]
		public EmployeeSearchBasic salesRepJoin {
			get {
				return salesRepJoinField;
			}
			set {
				salesRepJoinField = value;
			}
		}

		[XmlElement]
		public CustomerSearchBasic subCustomerJoin {
			get {
				return subCustomerJoinField;
			}
			set {
				subCustomerJoinField = value;
			}
		}

		[XmlElement]
		public CustomerSearchBasic topLevelParentJoin {
			get {
				return topLevelParentJoinField;
			}
			set {
				topLevelParentJoinField = value;
			}
		}

		[XmlElement]
		public EmployeeSearchBasic userJoin {
			get {
				return userJoinField;
			}
			set {
				userJoinField = value;
			}
		}
	}
}
