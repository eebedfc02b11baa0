using System.Drawing;
using System.Windows.Forms;

namespace gstreamer15
{
    /// <summary>
    /// Lets the user drag a control with the mouse, or resize it by grabbing its right or bottom
    /// edge (or that corner).
    /// </summary>
    internal static class ControlMoverOrResizernew
    {
        /// <summary>
        /// Width in pixels of the band along the right and bottom edges where a press starts a
        /// resize instead of a move.
        /// </summary>
        private const int EdgeSize = 6;

        public static void Init(Control control)
        {
            Point start = Point.Empty;
            Rectangle startBounds = Rectangle.Empty;
            bool dragging = false, right = false, bottom = false;

            control.MouseDown += (s, e) =>
            {
                if (e.Button != MouseButtons.Left)
                    return;
                dragging = true;
                // Screen coordinates, because moving the control shifts its own client coordinates
                // under the pointer, which would make deltas taken from e.X drift.
                start = Cursor.Position;
                startBounds = control.Bounds;
                // The edge is decided once at press, so a resize stays a resize even if the
                // pointer leaves the band mid-drag.
                right = e.X >= control.Width - EdgeSize;
                bottom = e.Y >= control.Height - EdgeSize;
                // Capture keeps MouseMove and MouseUp arriving while the pointer is outside the
                // control during a fast drag.
                control.Capture = true;
            };
            control.MouseMove += (s, e) =>
            {
                if (!dragging)
                {
                    bool r = e.X >= control.Width - EdgeSize, b = e.Y >= control.Height - EdgeSize;
                    control.Cursor = r && b ? Cursors.SizeNWSE : r ? Cursors.SizeWE : b ? Cursors.SizeNS : Cursors.SizeAll;
                    return;
                }
                int dx = Cursor.Position.X - start.X, dy = Cursor.Position.Y - start.Y;
                // Width 100 dragged by dx = -120 gives Max(MinimumSize.Width, -20), so the control
                // never shrinks below its minimum.
                if (right || bottom)
                    control.Size = new Size(right ? System.Math.Max(control.MinimumSize.Width, startBounds.Width + dx) : startBounds.Width,
                                            bottom ? System.Math.Max(control.MinimumSize.Height, startBounds.Height + dy) : startBounds.Height);
                else
                    control.Location = new Point(startBounds.X + dx, startBounds.Y + dy);
            };
            control.MouseUp += (s, e) =>
            {
                dragging = false;
                control.Capture = false;
            };
        }
    }
}
