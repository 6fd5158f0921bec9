namespace CrmAddin.Autotask.Rest
{
    /// <summary>
    /// A QueryResponse received from the API.
    /// </summary>
    public class QueryResponse<T> where T: IEntity
    {
        /// <summary>
        /// The array of queried entities.
        /// </summary>
        public T[] Items { get; set; }

        /// <summary>
        /// Paging information.
        /// </summary>
        public PageDetails PageDetails { get; set; }
    }

    /// <summary>
    /// The paging information.
    /// </summary>
    public class PageDetails
    {
        /// <summary>
        /// The number of returned items.
        /// </summary>
        public int Count { get; set; }

        /// <summary>
        /// The maximum number of items that can be returned per page.
        /// </summary>
        public int RequestCount { get; set; }
        
        /// <summary>
        /// The previous page URL, or null if there is no previous page.
        /// </summary>
        public string PrevPageUrl { get; set; }

        /// <summary>
        /// The next page UL, or null if there is no next page.
        /// </summary>
        public string NextPageUrl { get; set; }
    }
}
