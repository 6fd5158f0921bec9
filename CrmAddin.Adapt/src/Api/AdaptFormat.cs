/*
 * Lists the date format and time format options as two enums.
 */
namespace CrmAddin.Adapt.Api
{
    internal enum AdaptDateFormat
    {
        Default,
        Long,
        Medium
    }


    internal enum AdaptTimeFormat
    {
        Full,
        Long,
        Medium,
        Short
    }
}
