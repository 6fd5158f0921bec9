/*
 * Holds a success flag, a token and a raw JSON records value of any shape.
 */
using Newtonsoft.Json.Linq;

namespace CrmAddin.PropertyCrm.Api
{
    public class ResponseData
    {
        public bool IsSuccess { get; set; }

        public string Token { get; set; }


        public JToken Records { get; set; }
    }
}
