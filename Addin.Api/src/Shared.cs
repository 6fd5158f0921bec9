/*
 * Provides one token store and one set of JSON settings. Both are built once in the static
 * constructor and shared by the WebSocket login check and by event serialization.
 */
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using IXRIRIX.Common.Misc;
using IXRIRIX.Domain.Misc;

namespace Addin.Api
{
    internal static class Shared
    {
        static Shared()
        {
            TokenKeeper = new TokenKeeper();
            // Output is indented, null members are omitted and enums are written as their names.
            SerializerSettings = new JsonSerializerSettings
            {
                Formatting = Formatting.Indented,
                NullValueHandling = NullValueHandling.Ignore,
                ContractResolver = new ConditionalIgnoreContractResolver(info =>
                {
                    // The predicate returns true for members that carry JsonIgnore or
                    // JsonApiIgnore, which marks them to be left out.
                    var attributes = info.GetCustomAttributes().ToArray();
                    if (attributes.OfType<JsonIgnoreAttribute>().Any())
                    {
                        return true;
                    }

                    if (attributes.OfType<JsonApiIgnoreAttribute>().Any())
                    {
                        return true;
                    }

                    return false;
                })
            };
            SerializerSettings.Converters.Add(new StringEnumConverter());
        }

        internal static TokenKeeper TokenKeeper { get; }
        internal static JsonSerializerSettings SerializerSettings { get; }
    }
}
