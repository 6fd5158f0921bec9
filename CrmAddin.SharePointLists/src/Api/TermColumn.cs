/*
 * Managed-metadata column settings: the term set and parent term the column refers to, whether it
 * allows multiple values, and how names show.
 */
namespace CrmAddin.SharePointLists.Api
{
    using Newtonsoft.Json.Linq;

    public class TermColumn
    {
        public bool AllowMultipleValues { get; set; }
        public Term ParentTerm { get; set; }
        public bool ShowFullyQualifiedName { get; set; }
        public TermStoreSet TermSet { get; set; }
    }

    /// <summary>
    /// A term set with per-language names.
    /// </summary>
    public class TermStoreSet
    {
        public string Id { get; set; }
        public Localized[] LocalizedNames { get; set; }
        public string Description { get; set; }
        public string CreatedDateTime { get; set; }
        public JObject Properties { get; set; }
    }
}
