/*
 * Maps the ChannelHeartBeat element in the xsi namespace, with an xmlns attribute, for XML
 * serialization.
 */
using System.Xml.Serialization;

namespace Device.Xsi.Client.Http
{
    [XmlRoot(ElementName = "ChannelHeartBeat", Namespace = "http://schema.broadsoft.com/xsi")]
    public class ChannelHeartBeat
    {
        [XmlAttribute(AttributeName = "xmlns")] public string Xmlns { get; set; }
    }
}
