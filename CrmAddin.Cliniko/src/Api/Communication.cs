namespace CrmAddin.Cliniko.Api
{
    // The communications endpoint, where call activities of patients are logged.
    internal static class Communication
    {
        internal const string PluralName = "communications";
    }
}
