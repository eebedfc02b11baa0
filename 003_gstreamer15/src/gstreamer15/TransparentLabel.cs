/*
 * A label that fakes transparency over its sibling controls. When painted, it draws the
 * overlapping siblings that sit behind it into a parent-sized bitmap. It then copies the part
 * under itself, lays a translucent colour over it (alpha from Opacity) and draws its text on top.
 * Changing Opacity or TransparentBackColor repaints it, and BackColor stays fixed at Transparent.
 */
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Drawing.Text;


namespace gstreamer15
{
    class TransparentLabel : Label
    {
        /// <summary>
        /// Alpha of the overlay fill, from 0 to 255, starting at 50.
        /// </summary>
        private int opacity;
        public TransparentLabel()
        {
            transparentBackColor = Color.Transparent;
            opacity = 50;
            this.BackColor = Color.Transparent;
        }
        public Color transparentBackColor;

        protected override void OnPaint(PaintEventArgs e)
        {

            // With no parent there are no siblings to copy, so nothing is painted at all.
            if (this.Parent != null)
            {
                using (Bitmap bmp = new Bitmap(this.Parent.Width, this.Parent.Height))
                {

                    // A higher child index means further back in the z-order, so this keeps the
                    // overlapping siblings behind the label. Descending order draws the farthest
                    // first, and nearer ones overwrite it.
                    Parent.Controls.Cast<Control>()
                    .Where(c => Parent.Controls.GetChildIndex(c) > Parent.Controls.GetChildIndex(this))
                    .Where(c => c.Bounds.IntersectsWith(Bounds))
                    .OrderByDescending(c => Parent.Controls.GetChildIndex(c))
                    .ToList().ForEach(c => c.DrawToBitmap(bmp, c.Bounds));


                    // The bitmap uses parent coordinates, so shifting by minus Left and minus Top
                    // puts the label's own area at its origin. For example, a label at (40, 10)
                    // shows bitmap pixel (40, 10) at (0, 0).
                    e.Graphics.DrawImage(bmp, -Left, -Top);
                    // Alpha comes from Opacity, so 0 leaves the copied background visible and 255
                    // covers it fully.
                    using (SolidBrush bkgr = new SolidBrush(Color.FromArgb(Opacity, TransparentBackColor)))
                    {
                        e.Graphics.FillRectangle(bkgr, this.ClientRectangle);
                    }

                    e.Graphics.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
                    TextRenderer.DrawText(e.Graphics, this.Text, this.Font, this.ClientRectangle, this.ForeColor, Color.Transparent);
                }
            }
        }
        public int Opacity
        {
            get
            {
                return opacity;
            }
            set
            {


                // Values outside 0 to 255 are ignored, but the control still repaints.
                if (value >= 0 && value <= 255)
                    opacity = value;

                this.Invalidate();
            }
        }

        public Color TransparentBackColor
        {

            get
            {
                return transparentBackColor;
            }
            set
            {
                transparentBackColor = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Hidden from the designer, and the getter and setter both pin the colour to Transparent,
        /// so assigned values have no effect.
        /// </summary>
        [Browsable(false)]
        public override Color BackColor
        {
            get
            {
                return Color.Transparent;
            }
            set
            {
                base.BackColor = Color.Transparent;
            }
        }
    }
}
