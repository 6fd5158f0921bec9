using System.Xml.Serialization;

namespace Device.NewSip.Client.Extras
{
    // An identity element: the address as text, the shown name as its display attribute.
    [XmlType(Namespace = dialoginfo.Ns)]
    public class nameaddr
    {
        [XmlAttribute]
        public string display { get; set; }

        [XmlText]
        public string Value { get; set; }
    }
}
