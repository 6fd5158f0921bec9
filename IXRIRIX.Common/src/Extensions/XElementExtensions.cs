using System.Xml.Linq;

namespace IXRIRIX.Common.Extensions
{
    public static class XElementExtensions
    {
        // The attribute's value, or null when the element has no such attribute.
        public static string GetAttributeValue(this XElement element, XName name) => element.Attribute(name)?.Value;
    }
}
