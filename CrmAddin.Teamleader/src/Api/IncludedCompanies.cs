/*
 * Holds the companies returned alongside a response's main data.
 */
namespace CrmAddin.Teamleader.Api
{
    public class IncludedCompanies
    {
        public CompanyEntity[] Company { get; set; }
    }
}
