namespace CrmAddin.Carerix.Api
{
    // The Carerix resource of jobs (placements), shown as related data.
    internal static class CRJobEntityType
    {
        internal const string EntityName = "CRJob";
    }
}
