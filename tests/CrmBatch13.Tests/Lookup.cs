using IXRIRIX.Common.Core;
using IXRIRIX.Common.Localization;

namespace CrmBatch13.Tests
{
    // The searches a caller lookup and the search box make: by a London number, by a name.
    public static class Lookup
    {
        public static SearchParameters ByNumber(string tel) =>
            new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber(tel, AreaProvider.Default.FindAreaById(4420)), Count = 10 };

        public static SearchParameters ByName(string name) => new SearchParameters { Names = new[] { name }, Count = 10 };
    }
}
