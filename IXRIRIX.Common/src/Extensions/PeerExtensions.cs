/*
 * Try-style getters for a peer's contact addresses.
 */
using IXRIRIX.Common.Device;

namespace IXRIRIX.Common.Extensions
{
    public static class PeerExtensions
    {
        /// <summary>
        /// The out value is set to the raw address even when the method returns false.
        /// </summary>
        public static bool TryGetEmailAddress(this Peer p, out string email)
        {
            email = p.EmailAddress;
            return email.IsEmailString();
        }

        public static bool TryGetImAddress(this Peer p, out string imAddress)
        {
            imAddress = p.ImAddress;
            // Any non-empty string counts, since no format check is made here.
            return !string.IsNullOrEmpty(imAddress);
        }
    }
}
