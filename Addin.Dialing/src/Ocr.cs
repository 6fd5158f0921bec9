/*
 * Finds a phone number in a bitmap with the Tesseract engine. ExtractNumber stretches the bitmap
 * to a fixed 500x125 size, runs OCR on it and maps each layout block's box back to the source
 * bitmap's pixels. It then blanks weak or number-free blocks and merges blocks that sit side by
 * side on one line. From what is left it returns the most confident block whose text yields a
 * number.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics.Default.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Windows.Native;
using TesseractOCR;
using TesseractOCR.Enums;
using TesseractOCR.Layout;
using TesseractOCR.Pix;
using Color = System.Drawing.Color;
using Point = System.Drawing.Point;
using Rect = TesseractOCR.Rect;
using Image = TesseractOCR.Pix.Image;
using PixelFormat = System.Drawing.Imaging.PixelFormat;
using Rectangle = System.Drawing.Rectangle;

namespace Addin.Dialing;

public class Ocr : IDisposable
{
    /// <summary>
    /// Matches 2 to 18 digits or listed punctuation that end the text. The $ anchor and the
    /// two-character minimum mean at most one match per text. On a longer run, only its last 18
    /// characters match.
    /// </summary>
    private static readonly Regex PhoneRegex
        = new(@"[\d-.+[\]() ]{2,18}$", RegexOptions.Compiled);

    private readonly Engine _tessEngine;
    /// <summary>
    /// The folder is checked first so a missing data folder fails before the engine is built.
    /// Engine errors are passed to e.Exception() and rethrown with their stack intact.
    /// </summary>
    public Ocr(string tessDataFolder)
    {
        if (!Directory.Exists(tessDataFolder))
        {
            throw new Exception("Please download the tessdata and extract it to " + tessDataFolder);
        }

        try
        {
            _tessEngine = new Engine(tessDataFolder, "eng", EngineMode.Default);
        }
        catch (Exception e)
        {
            e.Exception();
            throw;
        }
    }
    public class InterimResult
    {
        public string Text
        {
            get;
            set;
        }
        public Rectangle Rectangle
        {
            get;
            set;
        }
        public float Confidence
        {
            get;
            set;
        }
    }
    public class FinalResult : InterimResult
    {
        public PreparedNumber Number
        {
            get;
            set;
        }
    }
    public SizeF ScalingFactor { get; set; } = new(1, 1);

    public FinalResult ExtractNumber(Bitmap bmp)
    {
        var results = Tesseract(bmp);
        return ProcessResults(results);
    }

    /// <summary>
    /// Blanked results stay in the list so their rectangles are kept, but the merge and final steps
    /// treat empty text as nothing to use.
    /// </summary>
    private FinalResult ProcessResults(List<InterimResult> results)
    {
        foreach (var result in results)
        {
            Console.WriteLine($"{result.Text} = {result.Confidence}");
            if (!ParseDigits(result.Text).ToArray().Any())
            {
                result.Text = "";
            }

            // Any block under 60 confidence is dropped even if it holds digits.
            if (result.Confidence < 60)
            {
                result.Text = "";
            }
        }

        // join texts or rectangles
        foreach (var x in results.OrderBy(o => o.Rectangle.Left))
        {
            if (string.IsNullOrEmpty(x.Text))
                continue;

            foreach (var y in results.OrderBy(o => o.Rectangle.Left))
            {
                if (string.IsNullOrEmpty(y.Text))
                    continue;

                if (x.Rectangle.Left >= y.Rectangle.Left) continue;
                if (y.Rectangle.Bottom < x.Rectangle.Top) continue;
                if (y.Rectangle.Top > x.Rectangle.Bottom) continue;

                x.Text += " " + y.Text;

                var top = Math.Min(x.Rectangle.Top, y.Rectangle.Top);
                var right = Math.Max(x.Rectangle.Right, y.Rectangle.Right);
                var bot = Math.Max(x.Rectangle.Bottom, y.Rectangle.Bottom);
                x.Rectangle = new Rectangle(x.Rectangle.X, top, right - x.Rectangle.X, bot - top);
                y.Text = "";
            }
        }

        // Every result is mapped, including blanked ones. It returns null when no text yields a
        // number.
        var final = results.Select(s => new FinalResult
            {
                Number = (PreparedNumber)ParseDigits(s.Text).FirstOrDefault(),
                Confidence = s.Confidence,
                Rectangle = s.Rectangle,
                Text = s.Text
            })
            .OrderByDescending(o => o.Confidence)
            .FirstOrDefault(w => w.Number is not null);
        return final;
    }

    /// <summary>
    /// Example: "Tel: (555) 123-4567" matches " (555) 123-4567", which is trimmed and stripped to
    /// "5551234567". A leading '+' is kept because it is not in the removal list.
    /// </summary>
    private static IEnumerable<string> ParseDigits(string text)
    {
        if (string.IsNullOrEmpty(text))
            yield break;

        var matches = PhoneRegex.Matches(text);
        foreach (var match in matches)
        {
            var cleanPhoneNumber = match.ToString()
                .Trim()
                .ReplaceAll(new[] { " ", "(", ")", "-", "[", "]", "." }, string.Empty);
            yield return cleanPhoneNumber;
        }
    }

    public static Bitmap PrepareBitmap(Bitmap bmp)
    {
        // The fixed 500x125 target ignores the source's aspect ratio, so wider or taller captures
        // are stretched.
        return ResizeImage(bmp, 500, 125);
    }

    /// <summary>
    ///     Returns a resized <see cref="System.Drawing.Image" />.
    /// </summary>
    /// <param name="image">.NET <see cref="System.Drawing.Image" /> object of the original image.</param>
    /// <param name="width">Output width in pixels.</param>
    /// <param name="height">Output height in pixels.</param>
    public static Bitmap ResizeImage(System.Drawing.Image image, int width, int height)
    {
        var destRect = new Rectangle(0, 0, width, height);
        var destImage = new Bitmap(width, height);

        destImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);

        // Mirroring pixels beyond the edges keeps bicubic sampling from pulling transparent or
        // dark pixels into the border of the output.
        var wrapMode = WrapMode.TileFlipXY;

        using (var graphics = Graphics.FromImage(destImage))
        {
            // SourceCopy writes pixels over the blank target instead of blending with it.
            graphics.CompositingMode = CompositingMode.SourceCopy;
            graphics.CompositingQuality = CompositingQuality.HighQuality;
            graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            graphics.SmoothingMode = SmoothingMode.HighQuality;
            graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;


            using (var wrapMode1 = new ImageAttributes())
            {
                wrapMode1.SetWrapMode(wrapMode);
                graphics.DrawImage(image, destRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, wrapMode1);
            }
        }

        return destImage;
    }

    /// <summary>
    /// The Tesseract image is loaded from a PNG copy of the resized bitmap, so boxes come back in
    /// resized coordinates and must be scaled back.
    /// </summary>
    public List<InterimResult> Tesseract(Bitmap bmp)
    {
        using var bmpCopy = PrepareBitmap(bmp);
        var stream = new MemoryStream();
        bmpCopy.Save(stream, ImageFormat.Png);
        // Rewinds the stream so LoadFromMemory reads the PNG from its first byte.
        stream.Position = 0;

        // Example: a 250x50 source resized to 500x125 gives 0.5 and 0.4, so a box at X1 100 maps
        // back to 50.
        var scaleOriginalX = bmp.Width / (float)bmpCopy.Width;
        var scaleOriginalY = bmp.Height / (float)bmpCopy.Height;

        var result = new List<InterimResult>();
        using (var img = Image.LoadFromMemory(stream))
        using (var page = _tessEngine.Process(img))
        {
            foreach (var block in page.Layout)
            {
                var bb = block.BoundingBox;
                // Blocks without a bounding box are skipped, since they could not be placed.
                if (bb != null)
                {
                    result.Add(new InterimResult
                    {
                        Rectangle = new Rectangle((int)(bb.Value.X1 * scaleOriginalX),
                            (int)(bb.Value.Y1 * scaleOriginalY),
                            (int)(bb.Value.Width * scaleOriginalX),
                            (int)(bb.Value.Height * scaleOriginalY)),
                        Text = block.Text,
                        Confidence = block.Confidence
                    });
                }
            }
        }

        return result;
    }

    public void Dispose()
    {
        _tessEngine?.Dispose();
    }
}
