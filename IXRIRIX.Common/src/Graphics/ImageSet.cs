using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Graphics.Primitives;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Utils;

namespace IXRIRIX.Common.Graphics
{
    // The same picture in several sizes or screen densities; WithImage returns a new set.
    [Serializable]
    public class ImageSet
    {
        private static readonly string[] ImageExtensions = { ".png", ".ico", ".jpg", ".jpeg", ".gif", ".bmp", ".svg" };
        private static readonly Dictionary<PlatformDensity, double> DensityScales = new Dictionary<PlatformDensity, double>
        {
            { PlatformDensity.Ldpi, 0.75 }, { PlatformDensity.Mdpi, 1 }, { PlatformDensity.Hdpi, 1.5 },
            { PlatformDensity.Xhdpi, 2 }, { PlatformDensity.Xxhdpi, 3 }, { PlatformDensity.Xxxhdpi, 4 }
        };

        private readonly List<Item> _images;

        [Serializable]
        public class Item
        {
            [NonSerialized] private UcSizeF? _decodedSize;

            public Item(UcSizeF? size, RawImage image, double density = 1)
            {
                Size = size;
                Image = image;
                Density = density;
            }

            public UcSizeF? Size { get; }
            public RawImage Image { get; }
            public double Density { get; }

            // The given size, else the pixel size of the decoded image.
            public UcSizeF ExactSizeOrApproximate
            {
                get
                {
                    if (Size != null) return Size.Value;
                    if (_decodedSize == null)
                    {
                        using (var img = Image.CreateImage())
                            _decodedSize = new UcSizeF(img.Width, img.Height);
                    }
                    return _decodedSize.Value;
                }
            }
        }

        public ImageSet() : this(Enumerable.Empty<Item>())
        {
        }

        private ImageSet(IEnumerable<Item> images)
        {
            _images = images.ToList();
        }

        public IEnumerable<Item> Images => _images;
        public bool IsEmpty => _images.Count == 0;

        public static ImageSet Empty() => new ImageSet();

        public ImageSet WithImage(UcSizeF size, RawImage image) => new ImageSet(_images.Concat(new[] { new Item(size, image) }));

        // Smallest image at least as large as size, else the largest; fromPool is true when it is to be used as it is: the
        // size matches exactly, or the set is empty (null).
        public RawImage GetClosest(UcSizeF size, out bool fromPool)
        {
            fromPool = _images.Count == 0;
            if (fromPool) return null;
            var ordered = _images.Select(i => new { i.Image, S = i.ExactSizeOrApproximate }).OrderBy(o => o.S.Width * o.S.Height).ToList();
            var best = ordered.FirstOrDefault(o => o.S.Width >= size.Width && o.S.Height >= size.Height) ?? ordered.Last();
            fromPool = best.S.Width == size.Width && best.S.Height == size.Height;
            return best.Image;
        }

        // The image whose density is closest above the screen's density factor, else the densest one.
        public RawImage GetBestToPlatformDensityImage()
        {
            if (_images.Count == 0) return null;
            var factor = 1d;
            if (Platform.Platform.Current?.GetCapability(PlatformCapabilityKind.PlatformInfo) is IPlatformInfoCapability cap)
                factor = cap.GetScreenInfo().DensityFactor;
            var ordered = _images.OrderBy(i => i.Density).ToList();
            return (ordered.FirstOrDefault(i => i.Density >= factor) ?? ordered.Last()).Image;
        }

        public static ImageSet FromBranding(string name) => FromBranding(Branding.Branding.Current, name);

        // The key itself holds the base image; "<key>_<density>" keys (see NamingUtils) hold the density variants.
        public static ImageSet FromBranding(IBranding branding, string name)
        {
            var items = new List<Item>();
            if (branding.TryGet(name, out var value) && value is byte[] bytes)
                items.Add(new Item(null, new RawImage(bytes)));
            foreach (var d in DensityScales)
            {
                if (branding.TryGet(NamingUtils.GetImageName(name, d.Key), out var v) && v is byte[] b)
                    items.Add(new Item(null, new RawImage(b), d.Value));
            }
            return new ImageSet(items);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ImageSet FromResourcesOfCallingAssembly(string name) => FromResources(Assembly.GetCallingAssembly(), name);

        // Embedded image resources whose file name starts with name, followed by nothing but a size or density suffix
        // (e.g. "Foo.png", "Foo16.png", "Foo_32x32.png", "Foo@2x.png"); all image resources when name is null.
        public static ImageSet FromResources(Assembly assembly, string name = null)
        {
            var items = new List<Item>();
            foreach (var res in assembly.GetManifestResourceNames())
            {
                var ext = Path.GetExtension(res).ToLowerInvariant();
                if (!ImageExtensions.Contains(ext)) continue;
                var baseName = Path.GetFileNameWithoutExtension(res);
                if (name != null)
                {
                    var idx = baseName.LastIndexOf("." + name, StringComparison.OrdinalIgnoreCase);
                    var start = baseName.StartsWith(name, StringComparison.OrdinalIgnoreCase) ? 0 : idx < 0 ? -1 : idx + 1;
                    if (start < 0) continue;
                    var rest = baseName.Substring(start + name.Length);
                    if (rest.Any(char.IsLetter) && !rest.TrimStart('_', '@', '-').All(c => char.IsDigit(c) || c == 'x' || c == 'X')) continue;
                }
                using (var s = assembly.GetManifestResourceStream(res))
                {
                    if (s == null) continue;
                    var density = 1d;
                    var at = baseName.LastIndexOf('@');
                    if (at >= 0 && baseName.EndsWith("x") && double.TryParse(baseName.Substring(at + 1, baseName.Length - at - 2), out var dd)) density = dd;
                    items.Add(new Item(null, RawImage.FromStream(s), density));
                }
            }
            return new ImageSet(items);
        }
    }
}
