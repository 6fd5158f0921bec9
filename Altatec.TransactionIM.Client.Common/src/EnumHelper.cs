/*
 * Reads DescriptionAttribute text through reflection, either for one enum value or for every
 * member of an enum type. Where no attribute exists it falls back to the member name. Response
 * factories use GetDescription to fill EventDescription from a TransactionIMEvent.
 */
using Altatec.TransactionIM.Client.Common.Responses;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace Altatec.TransactionIM.Client.Common
{
    public static class EnumHelper
    {
        /// <summary>
        /// For example, TransactionIMEvent.SessionLocked yields "Session locked". An undefined
        /// value such as (TransactionIMEvent)7 has ToString "7", GetMember finds nothing, and "7"
        /// is returned.
        /// </summary>
        public static string GetDescription(this Enum eventEnum)
        {
            if (eventEnum == null) return "Invalid event";

            var memInfo = eventEnum.GetType().GetMember(eventEnum.ToString());
            if (memInfo.Length == 0) return eventEnum.ToString();

            var attributes = memInfo[0].GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attributes.Length == 0) return eventEnum.ToString();

            return ((DescriptionAttribute)attributes[0]).Description;
        }

        /// <summary>
        /// Extension on Type. Keys are member names taken from each boxed value's ToString, and
        /// values are descriptions, or names where there is none. Members that share a numeric
        /// value produce the same key twice, and Add then throws.
        /// </summary>
        public static Dictionary<string, string> GetEnumValuesWithDescription<T>(this T enumType) where T : Type
        {
            if (enumType.BaseType != typeof(Enum))
                throw new ArgumentException("T must be of type System.Enum");

            var enumsWithDescription = new Dictionary<string, string>();
            var enumValues = Enum.GetValues(enumType);

            foreach (var enumValue in enumValues)
            {
                var value = Enum.GetName(enumType, enumValue);
                var fieldInfo = enumType.GetField(value);

                if (fieldInfo != null)
                {
                    var attr = Attribute.GetCustomAttribute(fieldInfo, typeof(DescriptionAttribute)) as DescriptionAttribute;
                    if (attr != null)
                        value = attr.Description;
                }
                enumsWithDescription.Add(enumValue.ToString(), value);
            }

            return enumsWithDescription;
        }
    }
}
