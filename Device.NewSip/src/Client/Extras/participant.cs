using System.Xml.Serialization;

namespace Device.NewSip.Client.Extras
{
    [XmlType(Namespace = dialoginfo.Ns)]
    public class participant
    {
        public nameaddr identity { get; set; }
    }
}
