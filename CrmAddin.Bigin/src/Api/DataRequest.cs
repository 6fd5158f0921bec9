namespace CrmAddin.Bigin.Api
{
    // The body of an insert: {"data": [...]}.
    public class DataRequest<T>
    {
        public DataRequest(T data)
        {
            Data = data;
        }

        [Newtonsoft.Json.JsonProperty("data")]
        public T Data { get; }
    }
}
