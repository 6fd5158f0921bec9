using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalk {
	[XmlType(Namespace = "urn:core_2024_2.platform.webservices.netsuite.com")]
	public enum SearchLongFieldOperator {
		between,
		empty,
		equalTo,
		greaterThan,
		greaterThanOrEqualTo,
		lessThan,
		lessThanOrEqualTo,
		notBetween,
		notEmpty,
		notEqualTo,
		notGreaterThan,
		notGreaterThanOrEqualTo,
		notLessThan,
		notLessThanOrEqualTo
	}
}
