// Stand-in for the EWS Managed API search and view types (Microsoft.Exchange.WebServices.Data): restrictions written as
// EWS SOAP, the paged item view, property sets and the results of FindItem/GetItem.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Exchange.WebServices.Data
{
    public abstract class SearchFilter
    {
        internal abstract XElement ToXml();

        public class SearchFilterCollection : SearchFilter
        {
            private readonly LogicalOperator _op;
            private readonly List<SearchFilter> _filters;

            public SearchFilterCollection(LogicalOperator op, params SearchFilter[] filters)
            {
                _op = op;
                _filters = filters.ToList();
            }

            public void Add(SearchFilter filter) => _filters.Add(filter);

            internal override XElement ToXml() => new XElement(Ews.T + _op.ToString(), _filters.Select(f => f.ToXml()));
        }

        public class IsEqualTo : SearchFilter
        {
            private readonly PropertyDefinitionBase _property;
            private readonly object _value;

            public IsEqualTo(PropertyDefinitionBase property, object value)
            {
                _property = property;
                _value = value;
            }

            internal override XElement ToXml() => new XElement(Ews.T + "IsEqualTo", _property.ToPath(),
                new XElement(Ews.T + "FieldURIOrConstant", new XElement(Ews.T + "Constant", new XAttribute("Value", _value))));
        }

        public class ContainsSubstring : SearchFilter
        {
            private readonly PropertyDefinitionBase _property;
            private readonly string _value;

            public ContainsSubstring(PropertyDefinitionBase property, string value)
            {
                _property = property;
                _value = value;
            }

            internal override XElement ToXml() => new XElement(Ews.T + "Contains",
                new XAttribute("ContainmentMode", "Substring"), new XAttribute("ContainmentComparison", "IgnoreCase"),
                _property.ToPath(), new XElement(Ews.T + "Constant", new XAttribute("Value", _value)));
        }
    }

    public class PropertySet : IEnumerable<PropertyDefinitionBase>
    {
        private readonly List<PropertyDefinitionBase> _additional;
        internal BasePropertySet BaseSet { get; }

        public PropertySet(BasePropertySet baseSet, params PropertyDefinitionBase[] additional)
        {
            BaseSet = baseSet;
            _additional = additional.ToList();
        }

        public PropertySet(IEnumerable<PropertyDefinitionBase> additional)
            : this(BasePropertySet.IdOnly, additional.ToArray())
        {
        }

        public void Add(PropertyDefinitionBase property) => _additional.Add(property);

        internal XElement ToShape(string name) => new XElement(Ews.M + name,
            new XElement(Ews.T + "BaseShape", BaseSet == BasePropertySet.IdOnly ? "IdOnly" : "AllProperties"),
            new XElement(Ews.T + "AdditionalProperties", _additional.Select(p => p.ToPath())));

        public IEnumerator<PropertyDefinitionBase> GetEnumerator() => _additional.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ItemView
    {
        public int PageSize { get; set; }
        public int Offset { get; set; }
        public PropertySet PropertySet { get; set; }

        public ItemView(int pageSize, int offset = 0)
        {
            PageSize = pageSize;
            Offset = offset;
        }
    }

    public class FindItemsResults<T> : IEnumerable<T>
    {
        internal List<T> Items { get; } = new List<T>();
        public bool MoreAvailable { get; internal set; }
        public int? NextPageOffset { get; internal set; }
        public int TotalCount { get; internal set; }

        public IEnumerator<T> GetEnumerator() => Items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ServiceResponse
    {
        public string ErrorCode { get; internal set; }
        public string ErrorMessage { get; internal set; }
    }

    public class ServiceResponseCollection<T> : IEnumerable<T>
    {
        internal List<T> Responses { get; } = new List<T>();

        public int Count => Responses.Count;

        public IEnumerator<T> GetEnumerator() => Responses.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
