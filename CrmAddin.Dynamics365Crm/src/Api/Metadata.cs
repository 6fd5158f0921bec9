/*
 * Defines the shapes used for CRM organization and app-module data and for labels and string
 * values. Organization and Label are marked for Newtonsoft.Json, and implicit conversions let
 * plain strings be used where a Label or StringValue is expected.
 */
using System;
using Newtonsoft.Json;
namespace CrmAddin.Dynamics365Crm.Api
{
    [JsonObject]
    public class Organization
    {
        [JsonProperty]
        public string Id { get; set; }
        [JsonProperty]
        public string UniqueName { get; set; }
        [JsonProperty]
        public string FriendlyName { get; set; }
        [JsonProperty]
        public string Version { get; set; }
        [JsonProperty]
        public Uri Url { get; set; }
        [JsonProperty]
        public Uri ApiUrl { get; set; }
        [JsonProperty]
        public int State { get; set; }

        /// <summary>
        /// Only a State of exactly 1 counts as disabled. Every other value, including the default
        /// 0, reads as enabled.
        /// </summary>
        public bool IsDisabled => this.State == 1;

        public override string ToString() => this.FriendlyName ?? "";
    }

    public class AppModule
    {
        public string Name { get; set; }
        public string AppModuleId { get; set; }
        public bool IsDefault { get; set; }

        /// <summary>
        /// Falls back from Name to AppModuleId to an empty string, so display never gets null.
        /// </summary>
        public override string ToString() => this.Name ?? this.AppModuleId ?? "";
    }

    public class Label
    {
        public LocalizedLabel UserLocalizedLabel { get; set; }

        /// <summary>
        /// Points Newtonsoft.Json at the parameterless constructor, so deserialization does not
        /// pick the string overload.
        /// </summary>
        [JsonConstructor]
        public Label() { }

        public Label(string userLocalizedLabel)
        {
            this.UserLocalizedLabel = new LocalizedLabel { Label = userLocalizedLabel };
        }

        /// <summary>
        /// Wraps the string in a new LocalizedLabel. A null string still produces a Label whose
        /// inner Label text is null.
        /// </summary>
        public static implicit operator Label(string value)
        {
            return new Label(value);
        }

        public static Label FromString(string value)
        {
            // Converts through the implicit operator above.
            return value;
        }
    }

    public class LocalizedLabel
    {
        public string Label { get; set; }
    }

    public class StringValue
    {
        public string Value { get; set; }

        public static implicit operator StringValue(string value)
        {
            return new StringValue{Value = value};
        }

        public static Label FromString(string value)
        {
            return value;
        }
    }
}
