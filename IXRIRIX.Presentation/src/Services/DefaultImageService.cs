/*
 * Produces RawImage pictures for the UI in two ways: by looking up named byte arrays in the
 * current branding, and by drawing onto blank images through the default graphics engine. Three
 * dictionaries map agent states, call states and call-history directions to branding keys, and an
 * unmapped value or missing key gives null instead of an exception. Drawn images follow one
 * pattern: create a blank canvas of the profile's size, clear it, draw shapes, text or scaled
 * images, then convert it to RawImage inside using blocks.
 * InnerDrawImageForHookStateAndAvailability is the shared status-circle painter, used for
 * standalone status images and for the badge cut into thumbnails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Graphics.Extensions;
using IXRIRIX.Common.Graphics.Primitives;
using IXRIRIX.Common.Graphics.Tools;
using IXRIRIX.Common.Graphics.Utils;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Utils;
using IXRIRIX.Presentation.Misc;

namespace IXRIRIX.Presentation.Services
{
    public class DefaultImageService : IImageService
    {
        private readonly IQrCodeGenerator _qrCodeGenerator;
        private readonly IPlatformInfoCapability _platformInfoCap;

        public DefaultImageService(IQrCodeGenerator qrCodeGenerator)
        {
            _qrCodeGenerator = qrCodeGenerator;
            _platformInfoCap = Platform.Current.GetCapability(PlatformCapabilityKind.PlatformInfo).Cast<IPlatformInfoCapability>();
        }

        /// <summary>
        /// AgentState values not listed here make GetImageForAgentState return null. Inactive
        /// shares the wrapup image key.
        /// </summary>
        private readonly Dictionary<AgentState, String> _agentStateImages = new Dictionary<AgentState, String>()
        {
            { AgentState.Available, "AcdAvailableImage" },
            { AgentState.SigningIn, "AcdSigninImage" },
            { AgentState.SigningOut, "AcdLogoutImage" },
            { AgentState.Unavailable, "AcdUnavailableImage" },
            { AgentState.Inactive, "AcdWrapupImage" }
        };

        public RawImage GetImageForAgentState(AgentState agentState)
        {
            // The null default means an unmapped state skips the branding lookup. A mapped name
            // that branding lacks also ends as null, through GetExactImageFromBranding.
            var imageName = _agentStateImages.GetValueOrDefault(agentState, null);
            return imageName == null ? null : GetExactImageFromBranding(imageName);
        }

        /// <summary>
        /// Read by GetImageForNotification. Transferred reuses the terminated image key, and any
        /// CallState not listed here gives null.
        /// </summary>
        private readonly Dictionary<CallState, String> _callStateImages = new Dictionary<CallState, String>()
        {
            { CallState.Conferenced, "PreviewCallStateConferencedImage" },
            { CallState.Connected, "PreviewCallStateConnectedImage" },
            { CallState.Dialback, "PreviewCallStateDialbackImage" },
            { CallState.Dialing, "PreviewCallStateDialingImage" },
            { CallState.Dialtone, "PreviewCallStateDialtoneImage" },
            { CallState.Disconnected, "PreviewCallStateDisconnectedImage" },
            { CallState.Held, "PreviewCallStateHeldImage" },
            { CallState.HeldXfer, "PreviewCallStateHeldXferImage" },
            { CallState.Network, "PreviewCallStateNetworkImage" },
            { CallState.Ringing, "PreviewCallStateRingingImage" },
            { CallState.Ringback, "PreviewCallStateRingbackImage" },
            { CallState.Busy, "PreviewCallStateBusyImage" },
            { CallState.Transfering, "PreviewCallStateTransferingImage" },
            { CallState.Transferred, "PreviewCallStateTerminatedImage" }
        };

        /// <summary>
        /// Loads the named branding image and scales it to fit size. The int casts truncate, so a
        /// size of 31.7 by 15.2 becomes a 31 by 15 box.
        /// </summary>
        public RawImage GetResizedImage(String name, UcSizeF size)
        {
            using (var image = GraphicsEngine.Default.CreateImage(GetExactImageFromBranding(name)))
                using (var resized = image.ResizeToFit((Int32)size.Width, (Int32)size.Height))
                    return resized.ToRawImage();
        }

        public RawImage GetExactImageFromBranding(String name)
        {
            // A missing branding entry yields null, so callers must handle a null RawImage.
            return Branding.Current.TryGetByteArray(name, out var bytes) ? new RawImage(bytes) : null;
        }

        /// <summary>
        /// Draws only the availability circle, with the hook state fixed to OnHook. The circle
        /// fills the whole canvas, and the transparent clear keeps the corners see-through.
        /// </summary>
        public RawImage GetImageForAvailability(Availability av, AvailabilityImageProfile profile)
        {
            var size = profile.Size;
            using (var image = GraphicsEngine.Default.CreateBlankImage((Int32)size.Width, (Int32)size.Height))
                using (var paint = image.CreatePaint())
                {
                    paint.HighQuality = true;
                    paint.Clear(UcColor.Transparent);
                    InnerDrawImageForHookStateAndAvailability(paint, HookState.OnHook, av, new UcRectF(0, 0, size.Width, size.Height));
                    return image.ToRawImage();
                }
        }

        /// <summary>
        /// Crops with the same ExtractMiddleSquare call the thumbnails apply to avatars, so an
        /// edited picture matches how it is later shown in a thumbnail.
        /// </summary>
        public RawImage CreateEditImage(RawImage original)
        {
            using (var image = GraphicsEngine.Default.CreateImage(original))
            using (var middleSquare = image.ExtractMiddleSquare())
                return middleSquare.ToRawImage();
        }

        /// <summary>
        /// Fills a status circle in rect and returns the conceptual colour it chose. When ringing,
        /// the colour stays Unknown and the fill falls back to SemiTransparent if Unknown has no
        /// concrete colour. A given maskBrush replaces the status fill and suppresses the busy
        /// stripe; the thumbnail uses this to paint its cutout. The returned colour is still the
        /// picked one, so the caller can decide on a border.
        /// </summary>
        private ConceptualColor InnerDrawImageForHookStateAndAvailability(IPaint paint, HookState hookState, Availability availability, UcRectF rect, IBrush maskBrush = null, Boolean drawBorder = false, Single borderThickness = 1, UcColor borderColor = default(UcColor), Boolean isRinging = false)
        {
            var color = ConceptualColor.Unknown;
            if (!isRinging)
                color = ColorUtils.PickConceptualColor(hookState, availability);
            var hsColor = ColorUtils.GetConceptualColor(color).GetValueOrDefault(UcColor.SemiTransparent);

            // Only a brush created here is disposed. A caller's mask brush stays owned by the
            // caller.
            var dispose = false;
            var brush = maskBrush;
            if (brush == null)
            {
                brush = GraphicsEngine.Default.CreateBrush(hsColor);
                dispose = true;
            }

            try
            {
                // Shrinking by 1 keeps the right and bottom edge on the last pixel, so a 16 by 16
                // rect gives a circle spanning 0 to 15.
                paint.FillEllipse(brush, new UcRectF(rect.X, rect.Y, rect.Width - 1, rect.Height - 1));
                if (maskBrush == null && color == ConceptualColor.Busy)
                {
                    // draw white stripe if no mask brush (ie: no presence display)
                    using (var whiteBrush = GraphicsEngine.Default.CreateBrush(UcColor.White))
                    {
                        // Example: a 20 by 20 rect gives a stripe 14 wide and 5 high, centred, and
                        // then drawn 1 pixel smaller like the circle.
                        var stripH = rect.Height * 0.25f;
                        var stripW = rect.Width * 0.7f;
                        var center = rect.Center;
                        paint.FillRectangle(whiteBrush, new UcRectF(center.X - stripW / 2, center.Y - stripH / 2, stripW - 1, stripH - 1));
                    }
                }
                // The border uses the full rect, not the shrunk one, so it is stroked over the
                // fill's edge.
                if (drawBorder)
                {
                    using (var borderPen = GraphicsEngine.Default.CreatePen(borderColor, borderThickness))
                        paint.DrawEllipse(borderPen, rect);
                }
            }
            finally
            {
                // Freeing the brush in finally releases it even if a draw call throws.
                if (dispose) brush.Dispose();
            }

            return color;
        }

        /// <summary>
        /// Same as GetImageForAvailability, but with the real hook state and the ringing flag. A
        /// ringing call skips the picked colour and draws the fallback fill.
        /// </summary>
        public RawImage CreateImageForHookStateAndAvailability(HookState hookState, Availability availability, TrayIconImageProfile profile, Boolean isRinging)
        {
            var size = profile.Size;
            using (var image = GraphicsEngine.Default.CreateBlankImage((Int32)size.Width, (Int32)size.Height))
                using (var paint = image.CreatePaint())
                {
                    paint.HighQuality = true;
                    paint.Clear(UcColor.Transparent);
                    InnerDrawImageForHookStateAndAvailability(paint, hookState, availability, new UcRectF(0, 0, size.Width, size.Height), isRinging: isRinging);
                    return image.ToRawImage();
                }
        }

        /// <summary>
        /// HookState.Unknown gives no image. OnHook is white, and every other state takes its own
        /// colour. All of them get a gray border.
        /// </summary>
        public RawImage CreateImageForHookStateInPresence(HookState hookState, HookStateImageProfile profile)
        {
            // GetHookStateColor may have no value for a state; such states are still drawn, in
            // SemiTransparent, rather than skipped.
            switch (hookState)
            {
                case HookState.Unknown:
                    return null;
                case HookState.OnHook:
                    return CreateImageForHookStateInPresence(profile, UcColor.White, UcColor.Gray);
                default:
                    return CreateImageForHookStateInPresence(profile, ColorUtils.GetHookStateColor(hookState).GetValueOrDefault(UcColor.SemiTransparent), UcColor.Gray);
            }
        }

        /// <summary>
        /// Static overload that shares the public method's name. A null borderColor draws no
        /// outline. The fill and the border share one rect, shrunk by 1, so the outline sits
        /// exactly on the circle's edge.
        /// </summary>
        private static RawImage CreateImageForHookStateInPresence(HookStateImageProfile profile, UcColor fillColor, UcColor? borderColor = null, Single borderWidth = 1)
        {
            var size = profile.ImageSize;
            using (var image = GraphicsEngine.Default.CreateBlankImage((Int32)size.Width, (Int32)size.Height))
                using (var paint = image.CreatePaint())
                    using (var fillBrush = GraphicsEngine.Default.CreateBrush(fillColor))
                    {
                        paint.HighQuality = true;
                        paint.Clear(UcColor.Transparent);
                        var ellipseRect = new UcRectF(0, 0, size.Width - 1, size.Height - 1);
                        paint.FillEllipse(fillBrush, ellipseRect);
                        if (borderColor != null)
                            using (var borderPen = GraphicsEngine.Default.CreatePen(borderColor.Value, borderWidth))
                                paint.DrawEllipse(borderPen, ellipseRect);
                        return image.ToRawImage();
                    }
        }

        /// <summary>
        /// Unmapped directions give null. The map is declared at the end of the class.
        /// </summary>
        public RawImage GetImageForCallHistory(CallHistoryDirection direction)
        {
            var imageName = _chDirectionImages.GetValueOrDefault(direction, null);
            return imageName == null ? null : GetExactImageFromBranding(imageName);
        }

        public RawImage GetImageForNotification(CallState callState)
        {
            var imageName = _callStateImages.GetValueOrDefault(callState, null);
            return imageName == null ? null : GetExactImageFromBranding(imageName);
        }

        /// <summary>
        /// Wraps the single avatar in an array. A null avatar is filtered out later, so it produces
        /// an initials thumbnail.
        /// </summary>
        public RawImage CreateThumbnailWithHookState(HookStateThumbnailImageProfile profile, RawImage avatar, String initials, HookState hookState, Availability availability, Boolean isRinging)
        {
            return InnerCreateThumbnailWithHookState(profile, new[] { avatar }, initials, hookState, availability, isRinging);
        }

        public RawImage CreateCompoundThumbnailWithHookState(HookStateThumbnailImageProfile profile, RawImage[] avatars, String initials, HookState hookState, Availability availability, Boolean isRinging)
        {
            return InnerCreateThumbnailWithHookState(profile, avatars, initials, hookState, availability, isRinging);
        }

        /// <summary>
        /// Passing HookState.Unknown turns off both the status badge and its cutout in the
        /// thumbnail mask.
        /// </summary>
        public RawImage CreateThumbnail(ThumbnailImageProfile profile, RawImage avatar, String initials)
        {
            return CreateThumbnailWithHookState(new HookStateThumbnailImageProfile(profile), avatar, initials, HookState.Unknown, Availability.Unknown, false);
        }

        /// <summary>
        /// Draws an action tile. It fills a rounded rect in the colour chosen from data, centres an
        /// icon from imageSet at half the tile size (two overlapping copies when isMulti), and adds
        /// a border only when the border colour differs from the fill and the width is positive.
        /// The canvas is cleared to BackColor, so the corners outside the rounded rect show that
        /// colour.
        /// </summary>
        public RawImage CreateAddinAction(AddinActionImageProfile profile, ImageSet imageSet, Boolean isMulti, Object data = null)
        {
            var size = profile.Size;
            var fillColor = profile.FillColorSelector(data);
            var borderColor = profile.BorderColorSelector(data);
            using (var image = GraphicsEngine.Default.CreateBlankImage((Int32)size.Width, (Int32)size.Height))
                using (var paint = image.CreatePaint())
                {
                    paint.Clear(profile.BackColor);
                    paint.HighQuality = true;
                    var thumbRect = new UcRectF(0, 0, size.Width, size.Height);
                    var halfBorder = profile.BorderWidth / 2;
                    using (var brush = GraphicsEngine.Default.CreateBrush(fillColor))
                        paint.FillRoundedRectangle(brush, new UcRectF(0, 0, thumbRect.Width - 1, thumbRect.Height - 1), 5);
                    // A null imageSet gives no icon. The closest match is requested at half the
                    // tile size.
                    var image1 = imageSet?.GetClosest(new UcSizeF(size.Width / 2, size.Height / 2), out var fromPool);

                    if (image1 != null)
                    {
                        // The source and resized images are disposed once drawn.
                        using (var source = image1.CreateImage())
                        using (var resized = source.ResizeToFit((Int32)(size.Width / 2), (Int32)(size.Height / 2), UcColor.Transparent))
                        {
                        var center = thumbRect.Center;
                        if (isMulti)
                        {
                            // Example: a 40 by 40 tile and a 20 by 20 icon give a 5 pixel offset.
                            // The copies land at (5,5) and (15,15), overlapping diagonally by 10
                            // pixels.
                            var offsetX = resized.Width * 0.25f;
                            var offsetY = resized.Height * 0.25f;
                            paint.DrawWholeImage(resized, new UcRectF(center.X - resized.Width + offsetX, center.Y - resized.Height + offsetY, resized.Width, resized.Height));
                            paint.DrawWholeImage(resized, new UcRectF(center.X - offsetX, center.Y - offsetY, resized.Width, resized.Height));
                        }
                        else
                        {
                            paint.DrawWholeImage(resized, new UcRectF(center.X - resized.Width / 2, center.Y - resized.Height / 2, resized.Width, resized.Height));
                        }
                        }
                    }
                    // The border rect is inset by half the width. For example, BorderWidth 4 on a
                    // 40 pixel tile gives a rect at (2,2) sized 35 by 35.
                    if (!borderColor.Equals(fillColor) && profile.BorderWidth > 0)
                    {
                        using (var borderPen = GraphicsEngine.Default.CreatePen(borderColor, profile.BorderWidth))
                            paint.DrawRoundedRectangle(borderPen, new UcRectF(halfBorder, halfBorder, thumbRect.Width - 2 * halfBorder - 1, thumbRect.Height - 2 * halfBorder - 1), 5);
                    }

                    return image.ToRawImage();
                }
        }

        public RawImage CreateAddinImage(AddinImageProfile addinImageProfile, ImageSet imageSet)
        {
            var size = addinImageProfile.Size;
            var closest = imageSet.GetClosest(size, out var fromPool);
            // Only a true fromPool returns the pooled image unchanged. Anything else is rescaled
            // to fit the profile size.
            if (fromPool == true) return closest;
            using (var img = GraphicsEngine.Default.CreateImage(closest))
                using (var resized = img.ResizeToFit((Int32)size.Width, (Int32)size.Height))
                    return resized.ToRawImage();
        }

        /// <summary>
        /// Builds a circular thumbnail in stages. It draws initials on a colour when no avatars
        /// remain, one avatar, or two avatars split vertically. It then adds an optional ring and
        /// builds an alpha mask: white everywhere, a black circle for the picture, and a
        /// badge-sized cutout. After the mask is applied, the status badge is painted into the
        /// cutout.
        /// </summary>
        private RawImage InnerCreateThumbnailWithHookState(HookStateThumbnailImageProfile profile, RawImage[] avatars, String initials, HookState hookState, Availability availability, Boolean isRinging)
        {
            var size = profile.ImageSize;

            // Null avatars are dropped. An array that is empty or holds only nulls goes down the
            // initials path.
            var avs = avatars.Where(w => w != null).ToArray();
            using (var image = GraphicsEngine.Default.CreateBlankImage((Int32)size.Width, (Int32)size.Height))
                using (var paint = image.CreatePaint())
                {
                    paint.Clear(UcColor.Transparent);
                    paint.HighQuality = true;

                    // The background colour is chosen from the initials text. It is used only in
                    // the no-avatar branch.
                    var color = ColorUtils.GetColorByName(initials);

                    UcRectF imageRect;

                    if (!avs.Any())
                    {
                        // Inset by 1 and shrunk by 3, so a 40 by 40 canvas gives a rect at (1,1)
                        // sized 37 by 37.
                        imageRect = new UcRectF(1, 1, image.Width - 3, image.Height - 3);
                        var font = FontUtils.LoadFromString(Branding.Current.GetString("ThumbnailFont"));
                        var fgColor = UcColor.Parse(Branding.Current.GetString("ThumbnailForeColor"));

                        // The whole canvas is filled here. The mask applied later trims it to the
                        // circle.
                        paint.Clear(color);
                        using (var brush = GraphicsEngine.Default.CreateBrush(fgColor))
                        {
                            var c = imageRect.Center;
                            // The font is fitted to the wide sample "MM" within 90% of the rect.
                            // For example, 37 becomes 33 after the int cast, so two initials fit.
                            var size2 = new UcSizeF((Int32)(imageRect.Width * 0.9f), (Int32)(imageRect.Height * 0.9f));
                            var font2 = font.Scale("MM", size2);
                            paint.DrawString(initials, brush, font2, new UcPointF(c.X + 0.5f, c.Y), GraphicsAlignment.Center, GraphicsAlignment.Center);
                        }
                    }
                    else
                    {
                        // Space for the ring is reserved only when a border is drawn. For example,
                        // 40 pixels with BorderWidth 2 gives 38.
                        imageRect = new UcRectF(0, 0, image.Width - (profile.DrawBorder ? profile.BorderWidth : 0), image.Height - (profile.DrawBorder ? profile.BorderWidth : 0));
                        var images = new List<IImage>();
                        var avImages = avs.Select(s => GraphicsEngine.Default.CreateImage(s)).ToList();
                        try
                        {
                            // The cropped squares are new images, kept in their own list so that
                            // both lists are disposed in finally.
                            images.AddRange(avImages.Select(a => a.ExtractMiddleSquare()));
                            // With more than two avatars, only the first two are drawn.
                            if (images.Count == 1)
                            {
                                paint.DrawWholeImage(images[0], imageRect);
                            }
                            else
                            {
                                var avatar1 = images[0];
                                var avatar2 = images[1];

                                // Example with width 40: avatar1 spans -10 to 30. Avatar2 spans 10
                                // to 50, clipped to 20 to 40, so each face sits centred in its
                                // half.
                                var avatar1Rect = new UcRectF(-imageRect.Width / 4, 0, imageRect.Width, imageRect.Height);
                                paint.DrawWholeImage(avatar1, avatar1Rect);

                                using (var path = GraphicsEngine.Default.CreatePath())
                                {
                                    path.AddRectangle(new UcRectF(imageRect.Center.X, 0, imageRect.Center.X, imageRect.Height));
                                    paint.SetClip(path);
                                    var avatar2Rect = new UcRectF(imageRect.Width / 4, 0, imageRect.Width, imageRect.Height);
                                    paint.DrawWholeImage(avatar2, avatar2Rect);
                                    // The clip is reset before the divider so that the line and
                                    // the later ring are not clipped.
                                    paint.ResetClip();
                                }


                                // The divider is drawn in the border colour even when DrawBorder
                                // is off.
                                using (var pen = GraphicsEngine.Default.CreatePen(profile.BorderColor, profile.BorderWidth))
                                    paint.DrawLine(pen, new UcPointF(imageRect.Center.X, 0), new UcPointF(imageRect.Center.X, imageRect.Bottom));
                            }
                        }
                        finally
                        {
                            avImages.ForEach(f => f.Dispose());
                            images.ForEach(f => f.Dispose());
                        }
                    }

                    if (profile.DrawBorder)
                    {
                        // draw ellipse border
                        using (var borderPen = GraphicsEngine.Default.CreatePen(profile.BorderColor, profile.BorderWidth))
                            paint.DrawEllipse(borderPen, imageRect);
                    }

                    // The badge sits in the bottom-right corner, pulled in by HookStateOffset. For
                    // example, a 40 pixel image, a 12 pixel icon and offset 1 give x = 27.
                    var hookStateImageSize = profile.HookStateIcon.ImageSize;
                    var hookStateImageRect = new UcRectF(image.Width - hookStateImageSize.Width - profile.HookStateOffset.X, image.Height - hookStateImageSize.Height - profile.HookStateOffset.Y, hookStateImageSize.Width, hookStateImageSize.Height);
                    // The cutout is the badge rect grown by CutoutThinkness, so a gap separates
                    // the badge from the picture.
                    var maskRect = hookStateImageRect.Inflate(profile.CutoutThinkness, profile.CutoutThinkness);

                    // True whenever the hook state is known, whatever the avatars. It controls
                    // both the cutout and the badge.
                    var isInitialAndNoAvatar = hookState != HookState.Unknown;

                    var hookStateImageColor = ConceptualColor.Unknown;
                    using (var maskImage = GraphicsEngine.Default.CreateBlankImage(image.Width, image.Height))
                        using (var maskPaint = maskImage.CreatePaint())
                        using (var whiteBrush = GraphicsEngine.Default.CreateBrush(UcColor.White))
                        using (var blackBrush = GraphicsEngine.Default.CreateBrush(UcColor.Black))
                        {
                            maskPaint.HighQuality = true;
                            maskPaint.FillRectangle(whiteBrush, new UcRectF(0, 0, image.Width, image.Height));
                            maskPaint.FillEllipse(blackBrush, imageRect);

                            // Passing whiteBrush paints the badge circle white in the mask,
                            // without the busy stripe. The returned colour feeds the border
                            // decision below.
                            if (isInitialAndNoAvatar) hookStateImageColor = InnerDrawImageForHookStateAndAvailability(maskPaint, hookState, availability, maskRect, whiteBrush);

                            image.ApplyAlphaMask(maskImage);
                        }

                    // When ringing, the cutout is still applied to the mask, but no badge is
                    // painted over it.
                    if (isInitialAndNoAvatar && !isRinging)
                    {
                        // A border is drawn for Always, or for OnlyWhenEmpty when the mask pass
                        // found no status colour.
                        var drawBorder = profile.HookStateIcon.DrawBorder == HookStateImageProfile.DrawBorderMode.Always || (hookStateImageColor == ConceptualColor.Unknown && profile.HookStateIcon.DrawBorder == HookStateImageProfile.DrawBorderMode.OnlyWhenEmpty);
                        InnerDrawImageForHookStateAndAvailability(paint, hookState, availability, hookStateImageRect, null, drawBorder, profile.HookStateIcon.BorderWidth, profile.HookStateIcon.BorderColor);
                    }

                    return image.ToRawImage();
                }
        }

        /// <summary>
        /// Read by GetImageForCallHistory; any direction not listed gives null.
        /// </summary>
        private readonly Dictionary<CallHistoryDirection, String> _chDirectionImages = new Dictionary<CallHistoryDirection, String>()
        {
            { CallHistoryDirection.Inbound, "CallHistoryDirectionInImage" },
            { CallHistoryDirection.Missed, "CallHistoryDirectionMissedImage" },
            { CallHistoryDirection.NoAnsAnyDevice, "CallHistoryDirectionNoAnsImage" },
            { CallHistoryDirection.Outbound, "CallHistoryDirectionOutImage" }
        };
    }
}
