/*
 * Named integer codes for field types, gathered in one place so other code can compare field type
 * values against them.
 */
namespace CrmAddin.ZohoCreator.Api
{
    internal static class ZCFieldType
    {
        internal const int Email = 3;
        internal const int Url = 17;
        internal const int Image = 18;
        internal const int Notes = 24;
        internal const int Phone = 27;
        internal const int Name = 29;
        internal const int Address = 30;
    }
}
