/*
 * Wraps a Graphics given at construction and fills rounded rectangles by joining four quarter arcs
 * into one closed path.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Norrozo
{
    /// <summary>
    /// Drawing helpers that Graphics lacks.
    /// </summary>
    public class ExtendedGraphics
    {
        private Graphics graphics;

        public ExtendedGraphics(Graphics graphics)
        {
            this.graphics = graphics;
        }

        /// <summary>
        /// Fills the rectangle with its corners rounded to the given radius.
        /// </summary>
        public void FillRoundRectangle(Brush brush, float x, float y, float width, float height, float radius)
        {
            // The diameter is capped at the shorter side so the arcs fit: width 100, height 20,
            // radius 15 gives min(30, 20) = 20, a fully round end.
            float diameter = System.Math.Min(radius * 2, System.Math.Min(width, height));
            // A zero or negative radius, width or height falls back to a plain rectangle.
            if (diameter <= 0)
            {
                graphics.FillRectangle(brush, x, y, width, height);
                return;
            }

            using (GraphicsPath path = new GraphicsPath())
            {
                // The arcs run clockwise from the top-left corner; the path joins each arc to the
                // next with a straight edge, and CloseFigure adds the last edge.
                path.AddArc(x, y, diameter, diameter, 180, 90);
                path.AddArc(x + width - diameter, y, diameter, diameter, 270, 90);
                path.AddArc(x + width - diameter, y + height - diameter, diameter, diameter, 0, 90);
                path.AddArc(x, y + height - diameter, diameter, diameter, 90, 90);
                path.CloseFigure();
                graphics.FillPath(brush, path);
            }
        }
    }
}
