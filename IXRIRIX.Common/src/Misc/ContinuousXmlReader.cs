/*
 * Gathers text chunks into a buffer and pulls out each complete top-level XML element once the
 * buffer parses inside a Doc root. Line breaks and XML declarations are stripped first. If the
 * wrapped text is not yet well-formed, nothing is yielded and the text waits for more input.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using IXRIRIX.Common.Extensions;

namespace IXRIRIX.Common.Misc
{
    public class ObjectMissingException : System.Exception
    {
    }

    public class ContinuousXmlReader2
    {
        private static readonly Regex RegexHeader = new Regex("<\\?xml.*?\\?>");

        private string buffer = "";

        public void Reset()
        {
            buffer = string.Empty;
        }

        /// <summary>
        /// As an iterator, nothing runs, not even the append, until the result is enumerated.
        /// </summary>
        public IEnumerable<XmlDocument> Append(
            string line)
        {
            buffer += line.ReplaceAll(new[] { "\n", "\r" }, string.Empty);
            buffer = RegexHeader.Replace(buffer, string.Empty);

            string data = "<Doc>" + buffer + "</Doc>";
            XmlDocument xmlDoc;

            try
            {
                xmlDoc = data.ToXmlDocument();
            }
            catch (XmlException)
            {
                xmlDoc = null;
            }

            if (xmlDoc == null)
            {
                yield break;
            }

            buffer = xmlDoc.FirstChild.InnerXml;

            var nodes = xmlDoc.FirstChild.ChildNodes
                .Cast<XmlNode>()
                .Where(w => w.NodeType == XmlNodeType.Element);

            foreach (XmlNode x in nodes)
            {
                var doc = new XmlDocument();
                doc.LoadXml(x.OuterXml);
                // An element is removed just before it is yielded, so stopping early leaves later
                // elements in the buffer for the next Append.
                buffer = buffer.ReplaceFirst(x.OuterXml, string.Empty);
                yield return doc;
            }
        }
    }
}
