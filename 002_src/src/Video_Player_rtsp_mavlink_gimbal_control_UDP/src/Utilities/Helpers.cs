/*
 * Linear rescaling of a value between ranges, and rotation of an integer point about a centre.
 */
using System;
using System.Drawing;

namespace PririTix.Utilities
{
    public static class Helpers
    {
        // Maps value linearly from the range [inMin, inMax] to [outMin, outMax]
        public static float map(float value, float inMin, float inMax, float outMin, float outMax)
        {
            // The result is not clamped, so values outside the input range extrapolate; for
            // example, map(5, 0, 10, 0, 100) is 50 and map(15, 0, 10, 0, 100) is 150.
            return (value - inMin) * (outMax - outMin) / (inMax - inMin) + outMin;
        }

        // Turns point about center by angleInDegrees
        public static Point RotatePoint(Point point, Point center, double angleInDegrees)
        {
            // Degrees to radians; with y pointing down on screen, a positive angle turns
            // clockwise: (10,0) about (0,0) by 90 gives (0,10).
            double angle = angleInDegrees * Math.PI / 180;
            double cos = Math.Cos(angle);
            double sin = Math.Sin(angle);
            int dx = point.X - center.X;
            int dy = point.Y - center.Y;

            return new Point((int)Math.Round(cos * dx - sin * dy + center.X),
                             (int)Math.Round(sin * dx + cos * dy + center.Y));
        }
    }
}
