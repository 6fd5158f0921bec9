using IXRIRIX.Common;
using System;
using System.Collections.Generic;
using System.Linq;


namespace IXRIRIX.Presentation.Misc
{
    public class ImageDictionary : Dictionary<ImageSizeType,string>
    {
        /// <summary>
        /// This will return closest image size that is less or equal to the requested size
        /// </summary>
        public string GetTheClosestSizeTo(ImageSizeType imageSize)
        {
            if (this.TryGetValue(imageSize, out var res))
                return res;

            // Relies on the enum being declared from smallest to largest size, since earlier
            // entries are taken as smaller.
            var sizes = Enum.GetValues(typeof(ImageSizeType)).Cast<ImageSizeType>().ToArray();
            var index = Array.IndexOf(sizes, imageSize);

            // Walks downward only; a larger stored size is never returned. Example: asking for the
            // third size with only the first stored returns the first; with only larger sizes
            // stored the result is null.
            for (var i = index - 1; i >= 0; i--)
            {
                if (this.TryGetValue(sizes[i], out var smaller))
                    return smaller;
            }

            return null;
        }
    }
}
