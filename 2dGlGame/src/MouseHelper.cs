/*
 * Tests whether a point lies strictly inside a rectangle; points on the edges count as outside.
 */
using System.Drawing;

namespace _2dGlGame
{
    public static class MouseHelper
    {
        public static bool IsOverRectangle(Rectangle rectangle, double x, double y)
        {
            return x > rectangle.Left && x < rectangle.Right && y > rectangle.Top && y < rectangle.Bottom;
        }
    }
}
