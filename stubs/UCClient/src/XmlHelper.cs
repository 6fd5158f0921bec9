// Stand-in for UCClient's XmlHelper.
using System.Xml;

namespace UCClient
{
    public static class XmlHelper
    {
        public static XmlElement StringToElement(string xml)
        {
            var document = new XmlDocument();
            document.LoadXml(string.IsNullOrEmpty(xml) ? "<packet/>" : xml);
            return document.DocumentElement;
        }
    }
}
