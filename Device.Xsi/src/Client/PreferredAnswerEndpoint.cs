/*
 * XML-serializable shape of a preferred answer endpoint: a root element in the xsi namespace
 * holding one optional endpoint, which in turn carries a single deviceLinePort token.
 */
using System.Xml.Serialization;

namespace Device.Xsi.Client
{
    [XmlType(Namespace = "http://schema.broadsoft.com/xsi")]
    [XmlRoot(Namespace = "http://schema.broadsoft.com/xsi", IsNullable = false)]
    public class PreferredAnswerEndpoint
    {

        private PreferredEndpoint endpointField;

        /// <summary>
        /// IsNullable makes the serializer write a null endpoint as an element marked xsi:nil
        /// instead of leaving it out.
        /// </summary>
        [XmlElement(IsNullable = true)]
        public PreferredEndpoint endpoint
        {
            get
            {
                return this.endpointField;
            }
            set
            {
                this.endpointField = value;
            }
        }
    }

    public class PreferredEndpoint
    {

        private string deviceLinePortField;

        /// <summary>
        /// Serialized as the xs:token type.
        /// </summary>
        [XmlElement(DataType = "token")]
        public string deviceLinePort
        {
            get
            {
                return this.deviceLinePortField;
            }
            set
            {
                this.deviceLinePortField = value;
            }
        }
    }
}
