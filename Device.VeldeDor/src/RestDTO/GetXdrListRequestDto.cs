/*
 * Request body that asks for one page of xdr records between FromDate and ToDate, filtered by
 * service and service type ids, with Limit and Offset selecting the page.
 */
using System;
using Newtonsoft.Json;
using IXRIRIX.Common.Misc.Converters;

namespace Device.VeldeDor.Client.RestDTO
{
    public class GetXdrListRequestDto
    {
        /// <summary>
        /// Both dates are written as text in yyyy-MM-dd HH:mm:ss form, with no zone or offset.
        /// </summary>
        [JsonProperty("to_date")]
        [JsonConverter(typeof(DateFormatConverter), "yyyy-MM-dd HH:mm:ss")]
        public DateTime ToDate { get; set; }

        [JsonProperty("from_date")]
        [JsonConverter(typeof(DateFormatConverter), "yyyy-MM-dd HH:mm:ss")]
        public DateTime FromDate { get; set; }

        [JsonProperty("limit")]
        public int Limit { get; set; }

        [JsonProperty("offset")]
        public int Offset { get; set; }

        [JsonProperty("i_service")]
        public long IService { get; set; }

        [JsonProperty("show_unsuccessful")]
        public long ShowUnsuccessful { get; set; }

        [JsonProperty("i_service_type")]
        public long IServiceType { get; set; }
    }
}
