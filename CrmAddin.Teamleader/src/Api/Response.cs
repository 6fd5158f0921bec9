/*
 * Wraps the main payload in Data, with any included companies in Included.
 */
namespace CrmAddin.Teamleader.Api
{
    public class Response<T>
    {
        public T Data { get; set; }

        public IncludedCompanies Included { get; set; }
    }
}
