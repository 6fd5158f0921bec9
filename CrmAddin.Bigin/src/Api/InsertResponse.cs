namespace CrmAddin.Bigin.Api
{
    public class InsertResponse
    {
        public ZohoResult[] Data { get; set; }
    }
}
