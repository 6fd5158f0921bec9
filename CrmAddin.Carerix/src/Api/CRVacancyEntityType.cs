namespace CrmAddin.Carerix.Api
{
    // The Carerix resource of vacancies, shown as related data.
    internal static class CRVacancyEntityType
    {
        internal const string EntityName = "CRVacancy";
    }
}
