/*
 * Async event data for changing the avatar: a mode, an optional raw image, and an optional
 * EditImage callback that may return a different image.
 */
using System;
using System.Threading.Tasks;
using IXRIRIX.Common.Graphics;

namespace IXRIRIX.Presentation.EventArgs
{
    public class ChangeAvatarEventArgs : AsyncEventArgs
    {
        /// <summary>
        /// Change avatar mode on UI
        /// </summary>
        /// <param name="mode"></param>
        public ChangeAvatarEventArgs(ChangeAvatarMode mode)
        {
            Mode = mode;
        }

        /// <summary>
        /// Derives the mode from the image: null gives Delete and any other image gives Set. Take
        /// and Choose come only through the mode-only constructor.
        /// </summary>
        public ChangeAvatarEventArgs(RawImage rawImage) : this(rawImage == null ? ChangeAvatarMode.Delete : ChangeAvatarMode.Set)
        {
            Image = rawImage;
        }

        public RawImage Image { get; }

        public ChangeAvatarMode Mode { get; }

        /// <summary>
        /// Awaits EditImage when one is set and returns its result; with no callback the input
        /// image comes back unchanged.
        /// </summary>
        public async Task<RawImage> InvokeEditImage(RawImage rawImage)
        {
            if (EditImage != null)
            {
                return await EditImage(rawImage);
            }

            return rawImage;
        }

        public Func<RawImage, Task<RawImage>> EditImage { get; set; }

        public enum ChangeAvatarMode
        {
            Set,
            Take,
            Choose,
            Delete
        }
    }
}
