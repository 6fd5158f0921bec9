using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace CrmAddin.Goldmine.Api
{
	/// <summary>
	/// An ordered list of &lt;data name="..."&gt;value&lt;/data&gt; elements, which becomes the
	/// body of a GMAPI command. Having Add and being enumerable is what allows collection
	/// initializers such as {{"SQL", sql}}.
	/// </summary>
	internal class DataParameters : IEnumerable<XElement>
	{
		/// <summary>
		/// Initialize a new GM command parameters instance from an existing collection of XML elements of the form
		/// &lt;data name="FieldName"&gt;Value&lt;/data&gt;
		/// </summary>
		internal static DataParameters FromEnumerable(IEnumerable<XElement> elements)
		{
			// ToList takes a snapshot, so later Add calls leave the source sequence unchanged.
			return new DataParameters {_elements = elements.ToList()};
		}

		private List<XElement> _elements = new List<XElement>();

		public void Add(string name, string value)
		{
			// A null value becomes an empty element instead of being left out, so GoldMine always
			// sees every parameter.
			_elements.Add(new XElement("data", new XAttribute("name", name), new XText(value ?? string.Empty)));
		}

		public IEnumerator<XElement> GetEnumerator()
		{
			return _elements.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _elements.GetEnumerator();
		}
	}
}
