using System.Windows;

namespace DiagramDesigner1
{
    public static class RectangleLineIntersectTest
    {
        /// <summary>
        /// True when the segment from a to b touches or crosses r: the segment is clipped against
        /// each side of r in turn, and something of it is left.
        /// </summary>
        public static bool intersectsLine(Point a, Point b, Rect r)
        {
            if (r.IsEmpty)
            {
                return false;
            }

            double dx = b.X - a.X, dy = b.Y - a.Y;
            double enter = 0.0, leave = 1.0;
            double[] toward = { -dx, dx, -dy, dy };
            double[] room = { a.X - r.Left, r.Right - a.X, a.Y - r.Top, r.Bottom - a.Y };
            for (int side = 0; side < 4; side++)
            {
                if (toward[side] == 0)
                {
                    if (room[side] < 0)
                    {
                        return false;
                    }
                    continue;
                }

                double t = room[side] / toward[side];
                if (toward[side] < 0)
                {
                    enter = System.Math.Max(enter, t);
                }
                else
                {
                    leave = System.Math.Min(leave, t);
                }
            }
            return enter <= leave;
        }
    }
}
