/*
 * Internal enum of five member kinds; without explicit values, Contact is 0 and Vehicle is 4.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using IXRIRIX.Common.CurrentAPI.RestClient;

namespace CrmAddin.CurrentRms
{
    internal enum MembershipTypes
    {
        Contact,
        Organisation,
        User,
        Venue,
        Vehicle
    }
}
