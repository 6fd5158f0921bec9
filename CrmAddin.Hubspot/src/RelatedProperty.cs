/*
 * Pairs a HubSpot API property name with the name shown for it.
 */
namespace CrmAddin.Hubspot
{
    internal class RelatedProperty
    {
        internal string ApiName { get; set; }
        internal string DisplayName { get; set; }

        internal RelatedProperty(string property, string display)
        {
            ApiName = property;
            DisplayName = display;
        }
    }
}
