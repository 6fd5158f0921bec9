/*
 * Wraps client sign-in as an awaitable task and reads the signed-in user's default contact
 * endpoint.
 */
using Microsoft.Lync.Model;
using System.Threading.Tasks;

namespace Device.Lync.Extensions
{
    public static class LyncExtensions
    {
        public static Task SignIn(this LyncClient lync, string username, string password)
        {
            // The username is passed as both of the first two sign-in arguments.
            return Task.Factory.FromAsync(lync.BeginSignIn(username, username, password, null, null), lync.EndSignIn);
        }

        public static ContactEndpoint GetDefaultContactEndpoint(this LyncClient lync)
        {
            // Yields null when the self contact is null.
            return (ContactEndpoint)lync.Self.Contact?.Settings[ContactSetting.DefaultContactEndpoint];
        }
    }
}
