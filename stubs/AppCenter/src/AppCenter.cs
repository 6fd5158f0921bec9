// Stand-in for Microsoft.AppCenter.AppCenter (App Center SDK): only marks itself configured on Start; sends nothing.
using System;
using System.Threading.Tasks;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static bool Configured { get; private set; }

        public static void Start(string appSecret, params Type[] services)
        {
            Configured = true;
        }

        public static Task SetEnabledAsync(bool enabled)
        {
            return Task.CompletedTask;
        }

        public static void SetUserId(string userId)
        {
        }
    }
}
