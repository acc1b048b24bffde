/*
 * Converts an angle from degrees to radians, e.g. 180 gives π.
 */
using System;

namespace BraraFen.Standard.Helper
{
    public static class MathHelper
    {
        public static double DegreesToRadians(double degrees)
        {
            return degrees * Math.PI / 180;
        }
    }
}
