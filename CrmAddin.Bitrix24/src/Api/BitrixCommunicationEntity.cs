/*
 * One phone or email entry of a Bitrix24 record; null members are left out of its JSON.
 */
using Newtonsoft.Json;

namespace CrmAddin.Bitrix24.Api {

  [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
  public class BitrixCommunicationEntity {
    public string ID { get; set; }
    public string VALUE_TYPE { get; set; }
    public string VALUE { get; set; }
    public string TYPE_ID { get; set; }
  }
}
