using System;

namespace IXRIRIX.Domain.Managers
{
    // The V3 password encoding is not known here, so stored V3 passwords are not imported; the caller skips the password.
    public static class V3PasswordDecoder
    {
        public static string DecodeText(string encoded) => throw new NotSupportedException("V3 password encoding is not supported");
    }
}
