/*
 * Builds four lazily created add-in action image profiles that share the size, background color
 * and border width given to the constructor. The normal and selected add-in profiles take their
 * colors from one shared selector, which gives each distinct object a color from a small fixed
 * palette, cycling through it, and remembers the choice. The normal profile fills white and uses
 * that color only for the border, while the selected profile uses it for both fill and border. The
 * two custom-button profiles use one fixed color instead, with the same split between white fill
 * and full color. Each profile is created on first read, and the same instance is returned after
 * that.
 */
using IXRIRIX.Common.Graphics.Primitives;
using IXRIRIX.Common.Extensions;
using System;
using System.Collections.Generic;


namespace IXRIRIX.Presentation.Misc
{
    public class PerAddinActionImageProfileProvider : IAddinActionImageProfileProvider
    {
        /// <summary>
        /// Palette for the shared selector: entries are handed out in array order and reused from
        /// the start once all four have been taken.
        /// </summary>
        private static readonly UcColor[] ColorSet = new[]
        {
            UcColor.FromArgb(-9206087),
            UcColor.FromArgb(-4623470),
            UcColor.FromArgb(-9194823),
            UcColor.FromArgb(-4605581),
        };

        private AddinActionImageProfile _addinImageProfile;
        private AddinActionImageProfile _selectedAddinImageProfile;
        private AddinActionImageProfile _customButtonImageProfile;
        private AddinActionImageProfile _selectedCustomButtonImageProfile;
        private readonly UcSizeF _size;
        private readonly UcColor _backColor;
        private readonly float _borderWidth;

        /// <summary>
        /// Remembers the color given to each object, so the normal and selected add-in profiles
        /// draw the same object in the same color.
        /// </summary>
        private readonly Dictionary<object, UcColor> _colors = new Dictionary<object, UcColor>();
        private readonly UcColor _customButtonColor = UcColor.FromArgb(255, 85, 155, 164);


        /// <summary>
        /// Index of the next palette entry to hand out; it is reset to zero before use once it
        /// reaches the palette length.
        /// </summary>
        private int _colorIndex;
        private readonly Func<object, UcColor> _colorSelector;

        public PerAddinActionImageProfileProvider(UcSizeF size, UcColor backColor, float borderWidth = 2f)
        {
            _size = size;
            _backColor = backColor;
            _borderWidth = borderWidth;
            _colorSelector = o => _colors.GetOrAdd(o, () =>
                                    {
                                        // Wraps around the palette. The first four new objects
                                        // take indexes 0 to 3, which leaves the index at 4. The
                                        // fifth object finds 4 >= 4, resets the index to 0 and
                                        // gets ColorSet[0], so objects one and five share a color.
                                        if (_colorIndex >= ColorSet.Length)
                                            _colorIndex = 0;

                                        var color = ColorSet[_colorIndex];
                                        _colorIndex++;
                                        return color;
                                    });
        }

        public AddinActionImageProfile AddinImageProfile
        {
            get
            {
                // Built on first read and cached, so later changes to the returned profile stay in
                // effect for every caller.
                return _addinImageProfile ?? (_addinImageProfile = new AddinActionImageProfile
                {
                    Size = _size,
                    BorderWidth = _borderWidth,
                    FillColorSelector = o => UcColor.White,
                    BorderColorSelector = _colorSelector,
                    BackColor = _backColor
                });
            }
        }

        public AddinActionImageProfile SelectedAddinImageProfile
        {
            get
            {
                return _selectedAddinImageProfile ?? (_selectedAddinImageProfile = new AddinActionImageProfile
                {
                    Size = _size,
                    BorderWidth = _borderWidth,
                    FillColorSelector = _colorSelector,
                    BorderColorSelector = _colorSelector,
                    BackColor = _backColor
                });
            }
        }

        public AddinActionImageProfile CustomButtonImageProfile
        {
            get
            {
                return _customButtonImageProfile ?? (_customButtonImageProfile = new AddinActionImageProfile
                {
                    Size = _size,
                    BorderWidth = _borderWidth,
                    FillColorSelector = o => UcColor.White,
                    BorderColorSelector = o => _customButtonColor,
                    BackColor = _backColor
                });
            }
        }

        public AddinActionImageProfile SelectedCustomButtonImageProfile
        {
            get
            {
                return _selectedCustomButtonImageProfile ?? (_selectedCustomButtonImageProfile = new AddinActionImageProfile
                {
                    Size = _size,
                    BorderWidth = _borderWidth,
                    FillColorSelector = o => _customButtonColor,
                    BorderColorSelector = o => _customButtonColor,
                    BackColor = _backColor
                });
            }
        }
    }
}
