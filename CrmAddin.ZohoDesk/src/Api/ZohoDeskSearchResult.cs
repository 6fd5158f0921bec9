/*
 * Holds one search page: the server's total count and its records, empty by default.
 */
using System;
using Newtonsoft.Json.Linq;

namespace CrmAddin.ZohoDesk.Api
{
  public class ZohoDeskSearchResult
  {
    public long Count { get; set; }
    public JObject[] Data { get; set; } = Array.Empty<JObject>();
  }
}
