using System;
using BraraFen.Standard.Views;

namespace BraraFen.Standard.Helper
{
    public static class MapboxHelper
    {
        private const double EarthCircumference = 40075016.686;

        /// <summary>
        /// Web-Mercator zoom level at which a distance in meters, at the given latitude, spans
        /// about one 512-unit map tile, the width of the map view. Half a level is left as margin,
        /// and a zero distance (a single point) gets the closest zoom.
        /// </summary>
        public static double CalculateZoomLevel(double latitude, double meters)
        {
            const double maxZoom = 18;
            if (meters <= 0)
            {
                return maxZoom;
            }

            var metersAtZoomZero = EarthCircumference * Math.Cos(MapMath.DegToRad(latitude));
            var zoom = Math.Log(metersAtZoomZero / meters, 2) - 0.5;
            return Math.Max(0, Math.Min(maxZoom, zoom));
        }
    }
}
