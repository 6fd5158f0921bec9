/*
 * Names the three dialing integrations that the add-in can enable, disable or query.
 */
namespace Addin.DialingHelper
{
    public enum DialingHelperKind
    {
        TapiDriver = 0,
        TapiHandler = 1,
        CallTo = 2
    }
}
