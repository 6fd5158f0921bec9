using System.Collections.Generic;

namespace CrmAddin.Belnono.Api
{
    public class BelnonoAddress
    {
        public string[] Address { get; set; }
        public string Country { get; set; }
        public string PostalCode { get; set; }
        public string City { get; set; }
        public string State { get; set; }

        /// <summary>
        /// Lines are yielded in this order: street lines, then country, postal code, city and
        /// state. Null entries are yielded as they are. A missing Address gives no street lines.
        /// </summary>
        internal IEnumerable<string> Lines()
        {
            foreach (var l in Address ?? new string[0]) yield return l;
            yield return Country;
            yield return PostalCode;
            yield return City;
            yield return State;
        }
    }
}
