/*
 * Data holder for a company relation: position, decision-maker flag and company reference.
 */
namespace CrmAddin.Teamleader.Api
{
	public class CompanyRelation
	{
		public string Position { get; set; }

		public bool DecisionMaker { get; set; }

		public RecordRef Company { get; set; }
	}
}
