namespace CrmAddin.Carerix.Api
{
    // The Carerix resource of activities (notes, tasks, meetings), shown as related data.
    internal static class CRToDoEntityType
    {
        internal const string EntityName = "CRToDo";
    }
}
