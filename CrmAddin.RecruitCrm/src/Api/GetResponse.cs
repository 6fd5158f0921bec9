/*
 * Holds one page of a paged list: its position, neighbouring page links and raw JSON records; an
 * empty NextPageUrl ends the cursor's paging loop.
 */
using Newtonsoft.Json.Linq;

namespace CrmAddin.RecruitCrm.Api
{
	public class GetResponse
	{
		public int CurrentPage { get; set; }
		public string FirstPageUrl { get; set; }
		public int From { get; set; }
		public string NextPageUrl { get; set; }
		public string Path { get; set; }
		public int PerPage { get; set; }
		public string PrevPageUrl { get; set; }
		public int To { get; set; }
		public JObject[] Data { get; set; }
	}
}
