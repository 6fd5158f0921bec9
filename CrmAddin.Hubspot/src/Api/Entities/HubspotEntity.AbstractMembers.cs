/*
 * Each HubSpot object type supplies its last-modified property name, API object name, association
 * name and the filter groups for a search, as Company and Contact do.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using IXRIRIX.Common.Core;

namespace CrmAddin.Hubspot.Api.Entities
{
    [SuppressMessage("Style", "IDE0060")]
    internal abstract partial class HubspotEntity
    {
        internal abstract string LastModifiedDatePropertyName { get; }
        internal abstract string ObjectName { get; }
        internal abstract string AssociationName { get; }
        internal abstract IEnumerable<FilterGroup> GetSearchFilterGroups(SearchParameters search);
    }
}
