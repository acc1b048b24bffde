/*
 * Converts degrees to radians and takes secants, which GetMinRadius uses to scale a radius by the
 * cosine ratio of two latitudes; all methods are pure static functions.
 */
using System;

namespace BraraFen.Standard.Views
{
    public static class MapMath
    {
        public static double DegToRad(double deg)
        {
            return deg * (Math.PI / 180);
        }

        public static double Sec(double value, bool isDeg = true)
        {
            // Input counts as degrees unless isDeg is false; near 90° the cosine nears zero, so
            // the result grows very large.
            if (isDeg)
            {
                var rad = DegToRad(value);
                return 1 / (Math.Cos(rad));
            }
            else
                return 1 / Math.Cos(value);
        }

        public static double GetMinRadius(double currentRadius, double currentLatitude, double maxLatitude)
        {
            var secMin = Sec(currentLatitude);
            var secMax = Sec(maxLatitude);
            // Scales the radius by sec(current)/sec(max), i.e. cos(max)/cos(current); e.g. radius
            // 100 at 0° with max 60° gives 100 × 1 / 2 = 50.
            return ((currentRadius * secMin) / secMax);
        }
    }
}
