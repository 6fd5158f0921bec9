/*
 * Image size kinds, with three presets plus Custom, numbered 0 to 3.
 */
namespace IXRIRIX.Common;

public enum ImageSizeType
{
    Small = 0,
    Medium = 1,
    Large = 2,
    Custom = 3
}
