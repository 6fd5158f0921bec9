/*
 * One term-store term with localized labels and descriptions and free-form Properties. Its dates
 * are kept as strings.
 */
namespace CrmAddin.SharePointLists.Api
{
    using Newtonsoft.Json.Linq;

    public class Term
    {
        public string ODataType { get; set; }

        public string Id { get; set; }

        public Localized[] Labels { get; set; }

        public string CreatedDateTime { get; set; }

        public string LastModifiedDateTime { get; set; }

        public Localized[] Descriptions { get; set; }

        public JObject Properties { get; set; }
    }
}
