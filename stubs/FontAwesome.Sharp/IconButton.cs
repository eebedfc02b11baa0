// Stand-in for FontAwesome.Sharp (the package is not served): an IconButton that draws the icon it is given
// as its Image, written from this project's calls only (IconChar.Play, IconFont.Auto, IconColor, IconSize).
using System.Drawing;
using System.Windows.Forms;

namespace FontAwesome.Sharp
{
    public enum IconChar { None, Play }

    public enum IconFont { Auto }

    public class IconButton : Button
    {
        private IconChar _iconChar;
        private Color _iconColor = Color.Black;
        private int _iconSize = 48;

        public IconFont IconFont { get; set; }
        public IconChar IconChar { get { return _iconChar; } set { _iconChar = value; UpdateImage(); } }
        public Color IconColor { get { return _iconColor; } set { _iconColor = value; UpdateImage(); } }
        public int IconSize { get { return _iconSize; } set { _iconSize = value; UpdateImage(); } }

        private void UpdateImage()
        {
            if (_iconChar == IconChar.None || _iconSize <= 0)
            {
                Image = null;
                return;
            }
            Bitmap bmp = new Bitmap(_iconSize, _iconSize);
            using (Graphics g = Graphics.FromImage(bmp))
            using (SolidBrush brush = new SolidBrush(_iconColor))
            {
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                float m = _iconSize / 6f;
                // Play: a right-pointing triangle.
                g.FillPolygon(brush, new[] { new PointF(m * 1.5f, m), new PointF(_iconSize - m, _iconSize / 2f), new PointF(m * 1.5f, _iconSize - m) });
            }
            Image = bmp;
        }
    }
}
