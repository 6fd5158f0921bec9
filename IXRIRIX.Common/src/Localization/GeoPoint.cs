using System;

namespace IXRIRIX.Common.Localization
{
    [Serializable]
    public struct GeoPoint
    {
        public static readonly GeoPoint Empty = new GeoPoint(0, 0);

        public double Latitude { get; }
        public double Longitude { get; }

        public GeoPoint(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public bool IsEmpty => Latitude == 0 && Longitude == 0;
    }
}
