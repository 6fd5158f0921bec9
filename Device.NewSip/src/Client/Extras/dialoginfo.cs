using System.Xml.Serialization;

namespace Device.NewSip.Client.Extras
{
    // The dialog-info document of RFC 4235 (application/dialog-info+xml), as a dialog-event NOTIFY carries it.
    [XmlRoot("dialog-info", Namespace = Ns)]
    public class dialoginfo
    {
        public const string Ns = "urn:ietf:params:xml:ns:dialog-info";

        [XmlAttribute]
        public string entity { get; set; }

        [XmlAttribute]
        public int version { get; set; }

        public dialog dialog { get; set; }
    }
}
