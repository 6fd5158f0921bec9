using CrmAddin.Hubspot.Api.Entities;
using Newtonsoft.Json.Linq;

namespace CrmAddin.Hubspot.Api.RelatedEntities
{
	/// <summary>
	/// Engagements are things like calls and meetings. They can be associated with
	/// contacts but have a separate API for management so we need to handle them
	/// separately from "regular" entities.
	/// </summary>
	/// <remarks>
	/// There are plans to allow engagements to work the same way as other entities
	/// but at the time of writing (June 2021) this has not yet happened. Once it has
	/// it would be possible to simplify the code here by making a generic related
	/// entity class.
	/// </remarks>
	internal abstract class HubspotRelatedEngagement : HubspotRelatedEntity
	{
		internal HubspotRelatedEngagement(HubspotAddin addin) : base(addin) { }

		internal override string GetId(HubspotEntity associatedEntity, string associatedId, JObject properties)
		{
			// Custom objects are addressed by their type id; other entities by association name.
			var type = associatedEntity switch
			{
				CustomObjectEntity c => $"record/{c.ObjectTypeId}",
				_ => associatedEntity.AssociationName,
			};
			// Example: contact 51 with engagement 9 gives "contacts/51?engagement=9" if
			// AssociationName is "contacts".
			return $"{type}/{associatedId}?engagement={base.GetId(associatedEntity, associatedId, properties)}";
		}
	}
}
