namespace IXRIRIX.Common.Utils
{
    // A presence/hook-state colour by meaning; ColorUtils and the colour services give the actual colour.
    public enum ConceptualColor
    {
        Unknown,
        Event,
        Best,
        Red,
        Busy,
        Normal,
        Warning,
        Emergency,
        White,
        Yellow,
        Fancy
    }
}
