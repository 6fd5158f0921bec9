using System;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace IXRIRIX.Common.Misc
{
    // Leaves out of the JSON every member for which the predicate holds.
    public class ConditionalIgnoreContractResolver : DefaultContractResolver
    {
        private readonly Func<MemberInfo, bool> _ignore;

        public ConditionalIgnoreContractResolver(Func<MemberInfo, bool> ignore)
        {
            _ignore = ignore;
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);
            if (_ignore(member))
            {
                property.Ignored = true;
            }

            return property;
        }
    }
}
