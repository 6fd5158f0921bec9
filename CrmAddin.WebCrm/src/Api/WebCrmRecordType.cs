/*
 * Base for the web CRM record types. It takes the add-in's REST client once at construction and
 * declares the query pieces each type supplies.
 */
using System.Text;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.WebCrm.Api
{
    internal abstract class WebCrmRecordType : CrmRecordType
    {
        public WebCrmRecordType(WebCrmAddin addin, string name)
            : base(addin, name, name, true, false, null, false)
        {
            Client = addin.Client;
        }

        internal abstract string SelectStatement { get; }

        /// <summary>
        /// With IdFormat "Organisation:{0}", this gives "Organisation:0".
        /// </summary>
        internal string EmptyAbrId => string.Format(IdFormat, 0);

        /// <summary>
        /// For example, the name "Person" gives "PersonCreatedAt".
        /// </summary>
        internal string CreatedFieldName => $"{Name}CreatedAt";

        internal string UpdatedFieldName => $"{Name}UpdatedAt";

        abstract protected StringBuilder AppendFilters(StringBuilder query, SearchParameters searchParameters);

        internal RestClient Client { get; }
    }
}
