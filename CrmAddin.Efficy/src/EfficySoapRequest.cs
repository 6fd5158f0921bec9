/*
 * Builds one SOAP envelope for a single CRM call and posts it. Each With*Body method calls
 * CreateBody, which adds a Body, a category element in the EfficyNamespaces.Efficy namespace and a
 * function element under it, and then fills in attributes. WithInsertDetail only extends the
 * category that already exists. PostAsync sends the XML and hands the stored category and function
 * names to EfficySoapResponse, which uses them to find the matching part of the reply.
 */
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Efficy
{
    class EfficySoapRequest
    {
        readonly XDocument _doc;
        /// <summary>
        /// Both names are set by CreateBody, so they stay null until a With*Body call runs.
        /// </summary>
        private XName _category;
        private XName _function;
        internal EfficySoapRequest()
        {
            // The root declares the efficy and SOAP-ENV prefixes, so the child elements serialize
            // with those prefixes rather than generated ones.
            _doc = new XDocument(
                new XElement(EfficyNamespaces.SoapEnv + "Envelope", new XAttribute(XNamespace.Xmlns + "efficy", EfficyNamespaces.Efficy.NamespaceName),
                    new XAttribute(XNamespace.Xmlns + "SOAP-ENV", EfficyNamespaces.SoapEnv.NamespaceName))
            );
        }
        private XElement Envelope => _doc.Element(EfficyNamespaces.SoapEnv + "Envelope");
        private XElement Body => Envelope.Element(EfficyNamespaces.SoapEnv + "Body");
        /// <summary>
        /// Both lookups return null until CreateBody has run, so WithInsertDetail and the
        /// Category.Add calls need a body builder first.
        /// </summary>
        private XElement Category => Body?.Element(_category);
        private XElement Function => Category?.Element(_function);

        internal EfficySoapRequest WithListBody(string entity)
        {
            CreateBody("api", "entitylist").Add(new XAttribute("entity", entity),
                new XAttribute("active", "true"), new XAttribute("opened", "true"));
            return this;
        }
        /// <summary>
        /// Each tuple becomes a child element of the update function, named by Item1: ("NAME", "X")
        /// gives &lt;NAME&gt;X&lt;/NAME&gt;, and a null value gives an empty element. The entity,
        /// key "0", commit and closecontext attributes go on the category element, not on update.
        /// </summary>
        internal EfficySoapRequest WithInsertBody(string entity, System.Collections.Generic.IEnumerable<(string,object)> fields)
        {
            CreateBody("edit", "update").Add(new XAttribute("tableview", "0"),
                fields.Select(f => new XElement(f.Item1, f.Item2)));
            Category.Add(new XAttribute("entity", entity),
                new XAttribute("key", "0"),
                new XAttribute("commit", "true"),
                new XAttribute("closecontext", "true"));
            return this;
        }

        /// <summary>
        /// The insertdetail element becomes a sibling of the function element inside the current
        /// category, so it has to follow WithInsertBody or another body call.
        /// </summary>
        internal EfficySoapRequest WithInsertDetail(string entity, string key)
        {
            Category.Add(new XElement("insertdetail",
                new XAttribute("detail",entity),
                new XAttribute("detailkey", key)));
            return this;
        }
        internal EfficySoapRequest WithConsultBody(string entity, string key, string detailName)
        {
            CreateBody("consult", "master").Add(new XAttribute("tableview", "0"));
            Category.Add(new XAttribute("entity", entity),
                    new XAttribute("key", key)
            );
            // A null or empty detailName leaves a plain master consult with no detail element.
            if (!string.IsNullOrEmpty(detailName))
            {
                Category.Add(new XElement("detail",new XAttribute("detail",detailName)));
            }
            return this;
        }
        internal EfficySoapRequest WithSearchBody(string entity, string field, string value)
        {
            CreateBody("search", "master").Add(new XAttribute("tableview", "0"));
            Category.Add(new XAttribute("entity", entity),
                new XAttribute("method", field),
                new XAttribute("value", value)
            );
            return this;
        }

        internal EfficySoapRequest WithSearchContactsByPhoneBody(string tel)
        {
            CreateBody("api", "searchcontactsbyphone").Add(new XAttribute("phonenumber", tel));
            return this;
        }

        /// <summary>
        /// Returns the innermost element it created, so callers can add attributes there. That is
        /// the function element normally, or the category or Body when a later name is null. The
        /// function name carries no namespace, unlike the category, so it serializes without a
        /// prefix.
        /// </summary>
        private XElement CreateBody(string category, string function)
        {
            Envelope.Add(new XElement(EfficyNamespaces.SoapEnv + "Body"));
            if (category != null)
            {
                _category = EfficyNamespaces.Efficy + category;
                Body.Add(new XElement(_category));
            }
            else
                return Body;
            if (function != null)
            {
                _function = function;
                Category.Add(new XElement(_function));
            }
            else
                return Category;
            return Function;
        }

        /// <summary>
        /// XAttribute rejects null values, so each of the five parameters and queryKey must be
        /// non-null; an empty string is accepted.
        /// </summary>
        internal EfficySoapRequest WithQueryBody(string queryKey, string name, string tel, string city, string email, string what)
        {
            CreateBody("api", "datacontainer").Add(new XAttribute("operation", "query"),
                new XAttribute("master", "-1"),
                new XAttribute("detail", queryKey),
                new XAttribute("includeblobcontent", "true"),
                new XAttribute("param1", name),
                new XAttribute("param2", tel),
                new XAttribute("param3", city),
                new XAttribute("param4", email),
                new XAttribute("param5", what));
            return this;
        }

        internal async Task<EfficySoapResponse> PostAsync(HttpClient client)
        {
            // The await sits inside the using block, so the content is disposed only after the
            // post has returned.
            using (HttpContent content = new StringContent(_doc.ToString(), Encoding.UTF8, "text/xml"))
            {
                // Passing the stored names lets the response find its category and function
                // elements without knowing which builder was used.
                return new EfficySoapResponse(await client.PostContentForResultAsString("", content).ConfigureAwait(true), _category, _function);
            }
        }

        public override string ToString()
        {
            return _doc.ToString();
        }
    }
}
