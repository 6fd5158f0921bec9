/*
 * Tracks the progress of caching one CRM add-in's records, either full or delta. A new instance
 * starts as in progress, with LastCacheTime at DateTime.MinValue. Its UniqueId holds only the
 * add-in id, so full and delta info for the same add-in share it.
 */
using Newtonsoft.Json;
using System;

namespace IXRIRIX.Domain.Models
{
  [Serializable]
  public class CrmAddinCacheInfoModel
  {
    public bool IsInProgress { get; set; } = true;

    public DateTime LastCacheTime { get; set; } = DateTime.MinValue;

    public CrmAddinCacheInfoModel(CrmAddinModel addin, bool delta = false)
    {
      this.Addin = addin;
      this.UniqueId = Common.Misc.UniqueIdObj.Create().Add("AddinId", addin.AddinId).Serialize();
      this.IsDeltaCache = delta;
    }

    [JsonIgnore]
    public CrmAddinModel Addin { get; }

    public string UniqueId { get; }

    public int RecordsCountInProgress { get; set; }

    public string Error { get; set; }

    public int TotalRecordsCount { get; set; }

    public int RecordsRemovedInProgress { get; set; }

    public bool IsDeltaCache { get; set; }
  }
}
