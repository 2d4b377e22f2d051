/*
 * Draws or fills rounded rectangles: both public methods build the same closed path of four corner
 * arcs, hand it to the wrapped Graphics once and dispose of it.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace WelsaRex
{
    /// <summary>
    /// Rounded rectangles on a Graphics; radius is that of each corner.
    /// </summary>
    public class ExtendedGraphics
    {
        private readonly Graphics graphics;

        public ExtendedGraphics(Graphics g)
        {
            graphics = g;
        }

        public void DrawRoundRectangle(Pen pen, float x, float y, float width, float height, float radius)
        {
            using (GraphicsPath path = roundRectangle(x, y, width, height, radius))
            {
                graphics.DrawPath(pen, path);
            }
        }

        public void FillRoundRectangle(Brush brush, float x, float y, float width, float height, float radius)
        {
            using (GraphicsPath path = roundRectangle(x, y, width, height, radius))
            {
                graphics.FillPath(brush, path);
            }
        }

        private static GraphicsPath roundRectangle(float x, float y, float width, float height, float radius)
        {
            // Each arc's bounding square is twice the radius, and GraphicsPath joins consecutive
            // arcs with straight edges. The arcs run clockwise from the top-left corner. For
            // example, x 0, width 100 and radius 10 put the top-right arc's square at x 80.
            float d = radius * 2;
            GraphicsPath path = new GraphicsPath();
            path.AddArc(x, y, d, d, 180, 90);
            path.AddArc(x + width - d, y, d, d, 270, 90);
            path.AddArc(x + width - d, y + height - d, d, d, 0, 90);
            path.AddArc(x, y + height - d, d, d, 90, 90);
            path.CloseFigure();
            return path;
        }
    }
}
