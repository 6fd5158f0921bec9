/*
 * Result of an avatar request: the request itself and the image it produced, which is null when
 * none is given. It does not derive from System.EventArgs.
 */
using System;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Presentation.Services;

namespace IXRIRIX.Presentation.EventArgs
{
    public class AvatarRequestCompletedEventArgs
    {
        public AvatarRequestCompletedEventArgs(AvatarRequest avatarRequest, IImage image = null)
        {
            AvatarRequest = avatarRequest;
            Image = image;
        }

        public AvatarRequest AvatarRequest { get; }

        public IImage Image { get; }
        
    }
}
