/*
 * Carries a single read-only Tel string, set once through the constructor.
 */
namespace IXRIRIX.Common.Platform
{
    public class CallRequest
    {
        public CallRequest(string tel)
        {
            Tel = tel;
        }

        public string Tel { get; }
    }
}
