using System.Xml.Serialization;

namespace CrmAddin.NetSuite.SuiteTalk {
	[XmlType(Namespace = "urn:common_2024_2.platform.webservices.netsuite.com")]
	public class EmployeeSearchRowBasic : SearchRowBasic {
		[XmlElement("firstName")] public SearchColumnStringField[] firstName { get; set; }
		[XmlElement("lastName")] public SearchColumnStringField[] lastName { get; set; }
		[XmlElement("entityId")] public SearchColumnStringField[] entityId { get; set; }
		[XmlElement("address1")] public SearchColumnStringField[] address1 { get; set; }
		[XmlElement("addressPhone")] public SearchColumnStringField[] addressPhone { get; set; }
		[XmlElement("altPhone")] public SearchColumnStringField[] altPhone { get; set; }
		[XmlElement("city")] public SearchColumnStringField[] city { get; set; }
		[XmlElement("comments")] public SearchColumnStringField[] comments { get; set; }
		[XmlElement("countryCode")] public SearchColumnStringField[] countryCode { get; set; }
		[XmlElement("dateCreated")] public SearchColumnDateField[] dateCreated { get; set; }
		[XmlElement("email")] public SearchColumnStringField[] email { get; set; }
		[XmlElement("entityNumber")] public SearchColumnLongField[] entityNumber { get; set; }
		[XmlElement("fax")] public SearchColumnStringField[] fax { get; set; }
		[XmlElement("homePhone")] public SearchColumnStringField[] homePhone { get; set; }
		[XmlElement("image")] public SearchColumnSelectField[] image { get; set; }
		[XmlElement("internalId")] public SearchColumnSelectField[] internalId { get; set; }
		[XmlElement("isInactive")] public SearchColumnBooleanField[] isInactive { get; set; }
		[XmlElement("lastModifiedDate")] public SearchColumnDateField[] lastModifiedDate { get; set; }
		[XmlElement("level")] public SearchColumnEnumSelectField[] level { get; set; }
		[XmlElement("mobilePhone")] public SearchColumnStringField[] mobilePhone { get; set; }
		[XmlElement("phone")] public SearchColumnStringField[] phone { get; set; }
		[XmlElement("salutation")] public SearchColumnStringField[] salutation { get; set; }
		[XmlElement("state")] public SearchColumnEnumSelectField[] state { get; set; }
		[XmlElement("title")] public SearchColumnStringField[] title { get; set; }
		[XmlElement("zipCode")] public SearchColumnStringField[] zipCode { get; set; }
		[XmlArrayItem("customField", IsNullable = false)] public SearchColumnCustomField[] customFieldList { get; set; }
	}
}
