/*
 * Plain data shapes for calendars, mail or contact folders and contact identifiers that the
 * settings page lists and the settings object stores. GraphContactId serializes its three
 * properties under the one-letter JSON keys f, i and e.
 */
using Newtonsoft.Json;

namespace CrmAddin.GraphContacts.Api
{
    public class Calendar
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string HexColor { get; set; }
        public bool IsDefaultCalendar { get; set; }
    }

    public class Folder
    {
        public string Id { get; set; }
        public string ParentFolderId { get; set; }
        public string DisplayName { get; set; }
        public bool IsHidden { get; set; }

        /// <summary>
        /// Tree and list controls that show a Folder without their own label get its DisplayName
        /// from this.
        /// </summary>
        public override string ToString()
        {
            return DisplayName;
        }
    }

    public class GraphContactId
    {
        [JsonProperty("f")]
        public string FolderId { get; set; }
        [JsonProperty("i")]
        public string Id { get; set; }
        [JsonProperty("e")]
        public string[] EmailAddresses { get; set; }
    }
}
