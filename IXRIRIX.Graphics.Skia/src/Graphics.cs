/*
 * Implements the common graphics interfaces on SkiaSharp. SkiaGraphics is the factory: it decodes
 * or creates images and builds brushes, pens, even-odd paths and fonts, falling back to an
 * optional font loader when a family lookup yields null. SkiaImage wraps an SKBitmap, hands out a
 * canvas-backed SkiaPaint for drawing, offers pixel access either through SkiaSharp calls or a raw
 * pointer between BeginEdit and EndEdit, and encodes back to bytes in its source format or PNG.
 * SkiaPaint casts the interface brushes, pens, fonts, paths and images back to these Skia types,
 * so objects from another engine cause an invalid cast, and builds a short-lived SKPaint for each
 * draw call.
 */
using SkiaSharp;

using System.Collections.Generic;

using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Graphics.Primitives;
using IXRIRIX.Graphics.Skia.Extensions;

namespace IXRIRIX.Graphics.Skia
{
	/// <summary>
	/// Solid-color brush that holds only an SKColor, so Dispose has nothing to release.
	/// </summary>
	public class SkiaBrush : IBrush
	{
		public SKColor Color { get; }

		public SkiaBrush(SKColor color)
		{
			Color = color;
		}

		public void Dispose() { }
	}

	/// <summary>
	/// Pairs a typeface with the text size used when measuring and drawing; Family and Style are
	/// read from the typeface on each access.
	/// </summary>
	public class SkiaFont : IFont
	{
		public SKTypeface Typeface { get; }
		
		public SkiaFont(SKTypeface typeface, float size)
		{
			Size = size;
			Typeface = typeface;
		}
		
		public float Size { get; }
		public string Family => Typeface.FamilyName;
		public string Style => Typeface.Style.ToString();
	}

	public class SkiaGraphics : IGraphicsEngine
	{
		/// <summary>
		/// Optional, and consulted only when the name lookup in CreateFont yields null; a null
		/// loader turns that fallback off.
		/// </summary>
		private readonly IFontLoader _fontLoader;

		public SkiaGraphics(IFontLoader fontLoader = null)
		{
			_fontLoader = fontLoader;
		}

		/// <summary>
		/// Decodes encoded bytes through a codec; when no codec recognizes the data, it returns a
		/// 1×1 blank image instead of failing.
		/// </summary>
		public IImage CreateImage(RawImage img)
		{
			using (var stream = new SKManagedStream(new System.IO.MemoryStream(img.Buffer)))
			using (var data = SKData.Create(stream))
			using (var codec = SKCodec.Create(data))
			{
				if (codec == null)
					return CreateBlankImage(1, 1);

				// EncodedFormat is read before the codec is disposed, so later saves reuse the
				// source format; for example, a JPEG input saves as JPEG.
				return new SkiaImage(SKBitmap.Decode(codec), this, codec.EncodedFormat);
			}
		}

		public IImage CreateBlankImage(int w, int h)
		{
			// With no encoded source, the image takes SkiaImage's default format and saves as PNG.
			return new SkiaImage(new SKBitmap(w, h), this);
		}

		public IBrush CreateBrush(UcColor color)
		{
			return new SkiaBrush(color.ToSkColor());
		}

		public IPen CreatePen(UcColor color, float thickness)
		{
			return new SkiaPen(color.ToSkColor(), thickness);
		}

		public IPath CreatePath()
		{
			// Even-odd fill makes overlapping shapes cancel, so an ellipse added inside a
			// rectangle leaves a hole when the path is filled or used as a clip.
			return new SkiaPath(new SKPath {FillType = SKPathFillType.EvenOdd});
		}

		/// <summary>
		/// Returns the size of the tight glyph bounds rather than the advance width, so the height
		/// depends on which characters appear in the text.
		/// </summary>
		public UcSizeF MeasureString(string text, IFont ucFont)
		{
			var font = (SkiaFont)ucFont;

			using (var paint = new SKPaint {Typeface = font.Typeface, TextSize = font.Size})
			{
				var bounds = SKRect.Empty;
		
				paint.MeasureText(text, ref bounds);

				return new UcSizeF(bounds.Width, bounds.Height);
			}
		}

		public IFont CreateFont(string family, string style, float fontSize)
		{
			var skTypeface = SKTypeface.FromFamilyName(family, ParseStyle(style));

			// SkiaSharp returns null when font is not found
			if (skTypeface == null && _fontLoader != null)
				skTypeface = SKTypeface.FromStream(new System.IO.MemoryStream(_fontLoader.LoadFont(family)));

			return new SkiaFont(skTypeface, fontSize);
		}

		/// <summary>
		/// Returns Normal for any input, so the style argument never changes which typeface is
		/// chosen.
		/// </summary>
		private static SKFontStyle ParseStyle(string style)
		{
			return SKFontStyle.Normal;
		}
	}

	public class SkiaImage : IImage
	{
		public SKBitmap Bitmap { get; }
		public SKEncodedImageFormat Codec { get; }

		/// <summary>
		/// Maps the formats InnerSave can report to MIME types for ToRawImage; a format outside
		/// these five makes the lookup there throw KeyNotFoundException.
		/// </summary>
		private static readonly Dictionary<SKEncodedImageFormat, string> MimeTypes =
			new Dictionary<SKEncodedImageFormat, string> {
				{ SKEncodedImageFormat.Png, "image/png" },
				{ SKEncodedImageFormat.Jpeg, "image/jpeg" },
				{ SKEncodedImageFormat.Bmp, "image/bmp" },
				{ SKEncodedImageFormat.Gif, "image/gif" },
				{ SKEncodedImageFormat.Ico, "image/ico" }
			};

		/// <summary>
		/// Takes the bitmap, which Dispose releases; codec defaults to PNG for images that have no
		/// encoded source.
		/// </summary>
		public unsafe SkiaImage(SKBitmap bitmap, IGraphicsEngine graphics, SKEncodedImageFormat codec = SKEncodedImageFormat.Png)
		{
			Bitmap = bitmap;
			Codec = codec;
			Graphics = graphics;
		}

		public void Dispose()
		{
			Bitmap.Dispose();
		}

		public IGraphicsEngine Graphics { get; }
		
		/// <summary>
		/// Each call wraps a new canvas that draws straight into this bitmap; disposing the
		/// returned paint disposes that canvas but not the bitmap.
		/// </summary>
		public IPaint CreatePaint()
		{
			return new SkiaPaint(new SKCanvas(Bitmap));
		}

		/// <summary>
		/// Pointer to the bitmap's pixel memory, set by BeginEdit and cleared by EndEdit; while it
		/// is set, GetPixel and SetPixel read and write 32-bit words directly.
		/// </summary>
		private unsafe uint* _editPtr = null;
		public unsafe void BeginEdit()
		{
			_editPtr = (uint*) Bitmap.GetPixels();
		}

		public unsafe void EndEdit()
		{
			_editPtr = null;
		}

		public unsafe UcColor GetPixel(int x, int y)
		{
			if (_editPtr != null)
			{
				// Assumes rows of exactly Width 4-byte pixels with no padding, and checks no
				// bounds; for example, (3, 2) in a 10-wide bitmap is word 23.
				uint* ptr = _editPtr + (Bitmap.Width * y) + x;
				var c = new SKColor(*ptr);
				
				return c.ToUcColor();
			}

			// Without BeginEdit this falls back to SkiaSharp's per-pixel accessor.
			return Bitmap.GetPixel(x, y).ToUcColor();
		}

		public unsafe void SetPixel(int x, int y, UcColor color)
		{
			if (_editPtr != null)
			{
				uint* ptr = _editPtr + (Bitmap.Width * y) + x;
				// The cast yields SKColor's packed ARGB uint, which is stored as-is in the pixel
				// word.
				uint c = (uint) color.ToSkColor();
				*ptr = c;
			}
			else
			{
				Bitmap.SetPixel(x, y, color.ToSkColor());
			}
		}

		public int Width => Bitmap.Width;
		public int Height => Bitmap.Height;

		/// <summary>
		/// Writes and flushes the encoded image on the caller's stream without closing it; the
		/// format used is discarded.
		/// </summary>
		public void Save(System.IO.Stream ms)
		{
			InnerSave(ms);
		}
		/// <summary>
		/// Labels the bytes with the MIME type of the format actually written, which is PNG
		/// whenever encoding in Codec's format failed.
		/// </summary>
		public RawImage ToRawImage()
		{
			using (var ms = new System.IO.MemoryStream())
			{
				var format = InnerSave(ms);
				return new RawImage(ms.ToArray(), MimeTypes[format]);
			}
		}
		
		/// <summary>
		/// Encodes at quality 100 in Codec's format; if Encode returns null, it retries as PNG and
		/// returns PNG, so callers learn what was written.
		/// </summary>
		private SKEncodedImageFormat InnerSave(System.IO.Stream ms)
		{
			using (var image = SKImage.FromPixels(Bitmap.PeekPixels()))
			{
				var format = Codec;
				var data = image.Encode(format, 100);
				try
				{
					// https://github.com/mono/SkiaSharp/issues/265
					// Not save as webp (for now) #265, Save as png if need.
					if (data == null)
					{
						format = SKEncodedImageFormat.Png;
						data = image.Encode(format, 100);
					}

					// Data can still be null here only if the PNG retry also failed.
					data.ThrowIfNull("Cannot save the image!");

					var bytes = data.ToArray();
					ms.Write(bytes, 0, bytes.Length);
					ms.Flush();
					return format;
				}
				finally
				{
					// Null-conditional because data may still be null when the try is left by an
					// exception.
					data?.Dispose();
				}
			}
		}

		public object Clone()
		{
			// Copies the pixels into a new bitmap, so the clone can be edited and disposed on its
			// own; the engine and format are shared.
			return new SkiaImage(Bitmap.Copy(), Graphics, Codec);
		}
	}

	public class SkiaPaint : IPaint
	{
		public SKCanvas Canvas { get; }

		/// <summary>
		/// Takes the canvas, which Dispose releases.
		/// </summary>
		public SkiaPaint(SKCanvas c)
		{
			Canvas = c;
		}

		public void Dispose()
		{
			Canvas.Dispose();
		}

		/// <summary>
		/// Read on every draw call: true turns on antialiasing and high filter quality, false turns
		/// antialiasing off and uses low filter quality.
		/// </summary>
		public bool HighQuality { get; set; }

		public void Clear(UcColor color)
		{
			Canvas.Clear(color.ToSkColor());
		}

		public void FillEllipse(IBrush brush, UcRectF rect)
		{
			var b = (SkiaBrush)brush;
			using (var p = new SKPaint {Color = b.Color, IsAntialias = HighQuality})
			{
				p.FilterQuality = HighQuality ? SKFilterQuality.High : SKFilterQuality.Low;
				p.Style = SKPaintStyle.Fill;
				p.Color = b.Color;
				Canvas.DrawOval(rect.ToSkRect(), p);
			}
		}

		/// <summary>
		/// Null or empty text draws nothing; the text is measured with the same paint that draws
		/// it, and those tight bounds drive the alignment offsets.
		/// </summary>
		public void DrawString(string text, IBrush brush, IFont font, UcPointF point, GraphicsAlignment hAlign, GraphicsAlignment vAlign)
		{
			if (string.IsNullOrEmpty(text))
				return;

			var f = (SkiaFont)font;
			var b = (SkiaBrush)brush;

			// ref https://github.com/mono/SkiaSharp/issues/201
			using (var paint = new SKPaint
			{
				Color = b.Color,
				IsAntialias = HighQuality,
				Style = SKPaintStyle.Fill,
				Typeface = f.Typeface,
				TextSize = f.Size,
				TextAlign = SKTextAlign.Center,
				FilterQuality = HighQuality ? SKFilterQuality.High : SKFilterQuality.Low
			})
			{
				var bounds = SKRect.Empty;

				paint.MeasureText(text, ref bounds);

				float x = point.X;
				float y = point.Y;

				switch (hAlign)
				{
					// The paint draws text centred on x, so Near moves it right by half the
					// measured width and Far moves it left by half; for a width of 40, Near puts
					// its centre at x + 20, so the text starts at x.
					case GraphicsAlignment.Near:
						x += (bounds.Width / 2);
						break;
					case GraphicsAlignment.Far:
						x -= (bounds.Width / 2);
						break;
					case GraphicsAlignment.Center:
						break;
				}

				// y is the baseline, so Center moves it down by half the measured height and Near
				// by the full height, so near-aligned text starts at y and far-aligned text ends
				// there; for a height of 12, Center adds 6.
				switch (vAlign)
				{
					case GraphicsAlignment.Center:
						y += (bounds.Height / 2);
						break;
					case GraphicsAlignment.Far:
						break;
					case GraphicsAlignment.Near:
						y += bounds.Height;
						break;
				}

				Canvas.DrawText(text, x, y, paint);
			}
		}

		/// <summary>
		/// Saves the canvas state before narrowing the clip, so each SetClip needs a matching
		/// ResetClip; nested clips intersect. The false turns off antialiased clip edges.
		/// </summary>
		public void SetClip(IPath path)
		{
			var skPath = (SkiaPath)path;
			Canvas.Save();
			Canvas.ClipPath(skPath.Path, SKClipOperation.Intersect, false);
		}

		/// <summary>
		/// Scales the srcRect region of the bitmap to fill destRect.
		/// </summary>
		public void DrawImage(IImage photo, UcRectF srcRect, UcRectF destRect)
		{
			var img = (SkiaImage)photo;
			// ref https://github.com/mono/SkiaSharp/issues/201
			using (var paint = new SKPaint { IsAntialias = HighQuality, FilterQuality = HighQuality ? SKFilterQuality.High : SKFilterQuality.Low })
				Canvas.DrawBitmap(img.Bitmap, srcRect.ToSkRect(), destRect.ToSkRect(), paint);
		}

		/// <summary>
		/// Pops the state saved by the matching SetClip, which restores the earlier clip.
		/// </summary>
		public void ResetClip()
		{
			Canvas.Restore();
		}

		public void DrawEllipse(IPen pen, UcRectF rect)
		{
			using (var p = CreatePenPaint(pen))
				Canvas.DrawOval(rect.ToSkRect(), p);
		}

		/// <summary>
		/// Draws at the bitmap's own pixel size, with its top-left corner at location.
		/// </summary>
		public void DrawImageUnscaled(IImage imageToDraw, UcPointF location)
		{
			var img = (SkiaImage)imageToDraw;
			// ref https://github.com/mono/SkiaSharp/issues/201
			using (var paint = new SKPaint { IsAntialias = HighQuality, FilterQuality = HighQuality ? SKFilterQuality.High : SKFilterQuality.Low })
				Canvas.DrawBitmap(img.Bitmap, location.ToSKPoint(), paint);
		}

		/// <summary>
		/// The same radius is used for both the x and y corner radii.
		/// </summary>
		public void FillRoundedRectangle(IBrush brush, UcRectF rect, int radius)
		{
			using (var paint = CreateFillPaint(brush))
				Canvas.DrawRoundRect(rect.ToSkRect(), radius, radius, paint);
		}

		public void DrawRoundedRectangle(IPen pen, UcRectF rect, int radius)
		{
			using (var paint = CreatePenPaint(pen))
				Canvas.DrawRoundRect(rect.ToSkRect(), radius, radius, paint);
		}

		public void FillPath(IBrush brush, IPath path)
		{
			using (var paint = CreateFillPaint(brush))
				Canvas.DrawPath(((SkiaPath) path).Path, paint);
		}

		public void DrawLine(IPen pen, UcPointF p1, UcPointF p2)
		{
			var p = (SkiaPen)pen;

			using (var paint = CreatePenPaint(pen))
				Canvas.DrawLine(p1.ToSKPoint(), p2.ToSKPoint(), paint);
		}

		public void FillRectangle(IBrush brush, UcRectF rect)
		{
			using (var p = CreateFillPaint(brush))
				Canvas.DrawRect(rect.ToSkRect(), p);
		}

		/// <summary>
		/// Builds a fill paint from the brush color and HighQuality; each caller disposes the paint
		/// it gets.
		/// </summary>
		private SKPaint CreateFillPaint(IBrush brush)
		{
			var skBrush = (SkiaBrush) brush;

			// ref https://github.com/mono/SkiaSharp/issues/201
			return new SKPaint
			{
				Color = skBrush.Color,
				IsAntialias = HighQuality,
				FilterQuality = HighQuality ? SKFilterQuality.High : SKFilterQuality.Low,
				Style = SKPaintStyle.Fill
			};
		}

		/// <summary>
		/// Stroke width is the pen thickness, and strokes straddle the outline, so half of it falls
		/// outside the shape.
		/// </summary>
		private SKPaint CreatePenPaint(IPen pen)
		{
			var skPen = (SkiaPen) pen;
			// ref https://github.com/mono/SkiaSharp/issues/201
			return new SKPaint
			{
				Color = skPen.Color,
				StrokeWidth = skPen.Thickness,
				IsAntialias = HighQuality,
				FilterQuality = HighQuality ? SKFilterQuality.High : SKFilterQuality.Low,
				Style = SKPaintStyle.Stroke
			};
		}
	}

	/// <summary>
	/// Shapes accumulate in the owned SKPath, and its fill type, even-odd from CreatePath, decides
	/// how overlapping shapes combine.
	/// </summary>
	public class SkiaPath : IPath
	{
		public SKPath Path { get; }
		
		public SkiaPath(SKPath path)
		{
			Path = path;
		}

		public void Dispose()
		{
			Path.Dispose();
		}

		public void AddEllipse(UcRectF rect)
		{
			Path.AddOval(rect.ToSkRect(), SKPathDirection.Clockwise);
		}

		public void AddRectangle(UcRectF rect)
		{
			Path.AddRect(rect.ToSkRect(), SKPathDirection.Clockwise);
		}
	}

	/// <summary>
	/// Holds only a color and a stroke width and no native resources, so Dispose does nothing.
	/// </summary>
	public class SkiaPen : IPen
	{
		public SKColor Color { get; }
		public float Thickness { get; }

		public SkiaPen(SKColor color, float thickness)
		{
			Color = color;
			Thickness = thickness;
		}

		public void Dispose() { }
	}
}
