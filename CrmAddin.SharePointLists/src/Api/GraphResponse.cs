/*
 * One page of a Graph collection response: Value holds the items, and the cursor follows
 * ODataNextLink until it reaches a page carrying ODataDeltaLink.
 */
namespace CrmAddin.SharePointLists.Api {
  using Newtonsoft.Json;

  public class GraphResponse<T> {
    
    [JsonProperty("@odata.context")]
    public string ODataContext { get; set; }

    [JsonProperty("@odata.nextLink")]
    public string ODataNextLink { get; set; }
    
    [JsonProperty("@odata.deltaLink")]
    public string ODataDeltaLink { get; set; }

    [JsonProperty("value")]
    public T[] Value { get; set; }

  }

}
