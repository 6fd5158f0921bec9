namespace CrmAddin.Autotask.Rest
{
    /// <summary>
    /// The <see href="https://ww1.autotask.net/help/DeveloperHelp/Content/APIs/REST/API_Calls/REST_Basics_URI.htm#">API doc</see> suggests using plural names for these constants, but I prefer singular as these are an individual Filter's operators.
    /// </summary>
    public static class ComparisonOperator
    {
        /// <summary>
        /// These values are sent as the "op" of a query filter and must match the API's operator
        /// strings exactly, including case.
        /// </summary>
        public const string EqualTo = "eq";
        public const string NotEqualTo = "noteq";
        public const string GreaterThan = "gt";
        public const string GreaterThanOrEqualTo = "gte";
        public const string LessThan = "lt";
        public const string LessThanOrEqualTo = "lte";
        public const string BeginsWith = "beginsWith";
        public const string EndsWith = "endsWith";
        public const string Contains = "contains";
    }
}
