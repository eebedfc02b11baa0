/*
 * Draws a compact, semi-transparent statistics panel as a child control in the bottom-right corner
 * of its parent. Each parent resize rescales the panel from a 354×200 reference cell to a 72×83
 * reference panel. Each resize of the panel itself rebuilds its pixel-sized fonts and repaints.
 * The display strings and the alarm flag are set from outside; setting them does not repaint, so
 * new values appear on the next paint.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace gstreamer15
{
    public class VideoInfoOverlay : Control
    {
        private const float ReferenceCellWidth = 354f;
        private const float ReferenceCellHeight = 200f;
        private const float ReferenceOverlayWidth = 72f;
        private const float ReferenceOverlayHeight = 83f;
        /// <summary>
        /// This constant shadows Control.Margin inside the class and is the gap in pixels from the
        /// parent's bottom and right edges.
        /// </summary>
        private const int Margin = 10;

        private Font _textFont;
        /// <summary>
        /// Remembers which parent the Resize handler is attached to, so the handler can be detached
        /// after the parent changes.
        /// </summary>
        private Control _parent;
        private Font _titleFont;

        public string ServiceName { get; set; }
        public string TSBitrate { get; set; }
        public string ServiceBitrate { get; set; }
        public string VideoCodec { get; set; }
        public string AudioCodec { get; set; }
        public string Resolution { get; set; }
        public string FPS { get; set; }
        public string VideoPID { get; set; }
        public string AudioPID { get; set; }
        public string LostPacket { get; set; }
        public string ErrorPackets { get; set; }
        public bool isalarm { get; set; }
        public string alarm { get; set; }

        public VideoInfoOverlay()
        {
            SetStyle(ControlStyles.UserPaint |
                     ControlStyles.SupportsTransparentBackColor |
                     ControlStyles.AllPaintingInWmPaint |
                     ControlStyles.OptimizedDoubleBuffer, true);

            BackColor = Color.Transparent;

            // If Height is still 0 here, UpdateFonts returns early and the fonts stay null until
            // the first resize; DrawText skips drawing while a font is null.
            UpdateFonts();
        }

        protected override void OnParentChanged(EventArgs e)
        {
            if (_parent != null)
            {
                // Parent is already the new parent here, so the old one is the one kept in _parent.
                _parent.Resize -= Parent_Resize;
            }

            base.OnParentChanged(e);

            _parent = Parent;
            if (Parent != null)
            {
                Parent.Resize += Parent_Resize;
                // Sizes the panel straight away so it fits the new parent before that parent's
                // first Resize event.
                UpdateOverlaySize();
            }
        }

        private void Parent_Resize(object sender, EventArgs e)
        {
            UpdateOverlaySize();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            UpdateFonts();
            Invalidate();
        }

        private void UpdateOverlaySize()
        {
            if (Parent == null) return;
            if (Parent.ClientSize.Width <= 0 || Parent.ClientSize.Height <= 0) return;

            float widthScale = (float)Parent.ClientSize.Width / ReferenceCellWidth;
            float heightScale = (float)Parent.ClientSize.Height / ReferenceCellHeight;
            // Taking the smaller scale keeps the panel's shape. A 708×400 parent gives scale 2 and
            // a 144×166 panel, while a 177×100 parent gives 36×41, which is raised to the 50-pixel
            // floor.
            float scale = Math.Min(widthScale, heightScale);

            int newWidth = Math.Max(50, (int)(ReferenceOverlayWidth * scale));
            int newHeight = Math.Max(50, (int)(ReferenceOverlayHeight * scale));

            if (Width != newWidth || Height != newHeight)
            {
                Size = new Size(newWidth, newHeight);
            }

            // Bottom-right positioning
            int x = Parent.ClientSize.Width - Width - Margin-27;
            int y = Parent.ClientSize.Height - Height - Margin;

            // In the 708×400 example, x is 708−144−10−27 = 527 and y is 400−166−10 = 224. The
            // extra 27 pixels make the gap on the right wider than the gap at the bottom, and
            // negative positions clamp to 0.
            Location = new Point(
                Math.Max(0, x),
                Math.Max(0, y)
            );

            UpdateFonts();
            Invalidate();
        }

        private void UpdateFonts()
        {
            if (Height <= 0) return;

            float heightScale = (float)Height / ReferenceOverlayHeight;
            float textSize = 7f * heightScale;
            float titleSize = 8f * heightScale;

            // Sizes are in pixels: a 166-pixel-high panel scales by 2, giving 14 px text and a 16
            // px title, within the 6–30 and 7–32 limits.
            textSize = Math.Max(6f, Math.Min(30f, textSize));
            titleSize = Math.Max(7f, Math.Min(32f, titleSize));

            // The old fonts are disposed before they are replaced, because this runs on every
            // resize.
            _textFont?.Dispose();
            _titleFont?.Dispose();

            _textFont = new Font("Segoe UI", textSize, FontStyle.Regular, GraphicsUnit.Pixel);
            _titleFont = new Font("Segoe UI", titleSize, FontStyle.Bold, GraphicsUnit.Pixel);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            Graphics g = e.Graphics;
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

            // Semi-transparent background only for this compact overlay
            using (var backBrush = new SolidBrush(Color.FromArgb(120, 0, 0, 0)))
            {
                g.FillRectangle(backBrush, 0, 0, Width, Height);
            }

            Brush shadowBrush = Brushes.Black;
            Brush valueBrush = Brushes.White;
            // Layout scales with height. At the reference height of 83, x and y are 2 and lines
            // are 9 pixels apart, so the ninth line starts at y = 74.
            float heightScale = (float)Height / ReferenceOverlayHeight;
            int x = Math.Max(2, (int)(2f * heightScale));
            int y = Math.Max(1, (int)(2f * heightScale));
            int lineSpacing = Math.Max(5, (int)(9f * heightScale));

            DrawText(g, "TS Rate : " + TSBitrate, _textFont, valueBrush, shadowBrush, x, y);
            y += lineSpacing;

            DrawText(g, "Service : " + ServiceBitrate, _textFont, valueBrush, shadowBrush, x, y);
            y += lineSpacing;

            DrawText(g, $"Video :  ({VideoPID}) " + VideoCodec, _textFont, valueBrush, shadowBrush, x, y);
            y += lineSpacing;

            DrawText(g, $"Audio : ({AudioPID}) " + AudioCodec, _textFont, valueBrush, shadowBrush, x, y);
            y += lineSpacing;

            DrawText(g, "Resolution : " + Resolution, _textFont, valueBrush, shadowBrush, x, y);
            y += lineSpacing;

            DrawText(g, "FPS : " + FPS, _textFont, valueBrush, shadowBrush, x, y);
            y += lineSpacing;

            DrawText(g, "Lost Packet : " + LostPacket, _textFont, valueBrush, shadowBrush, x, y);
            y += lineSpacing;

            DrawText(g, "CC Error : " + ErrorPackets, _textFont, valueBrush, shadowBrush, x, y);
            y += lineSpacing;

            DrawText(g, "Alarm : " + alarm, _titleFont,
                isalarm ? Brushes.Red : Brushes.Green,
                shadowBrush, x, y);
        }

        private void DrawText(Graphics g, string txt, Font f, Brush fore, Brush shadow, int x, int y)
        {
            if (f == null) return;
            // The black copy, drawn one pixel down and to the right first, acts as a shadow behind
            // the coloured text.
            g.DrawString(txt, f, shadow, x + 1, y + 1);
            g.DrawString(txt, f, fore, x, y);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaches from the current parent so that the parent's Resize event no longer
                // references this disposed control.
                if (Parent != null)
                {
                    Parent.Resize -= Parent_Resize;
                }
                _textFont?.Dispose();
                _titleFont?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
