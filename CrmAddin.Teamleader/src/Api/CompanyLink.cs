/*
 * Plain data holder for a company link with position and decision-maker flag.
 */
namespace CrmAddin.Teamleader.Api
{
	public class CompanyLink
	{
		public string Id { get; set; }

		public string CompanyId { get; set; }

		public string Position { get; set; }

		public bool DecisionMaker { get; set; }
	}
}
