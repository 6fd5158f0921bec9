using System.Xml.Serialization;

namespace Device.NewSip.Client.Extras
{
    [XmlType(Namespace = dialoginfo.Ns)]
    public class dialog
    {
        [XmlAttribute]
        public string direction { get; set; }

        public string state { get; set; }

        [XmlArrayItem("identity")]
        public nameaddr[] local { get; set; }

        public participant remote { get; set; }
    }
}
