/*
 * Shows a modal text-input dialog centred on the mouse cursor and returns what was typed. The
 * dialog's position is clamped to the working area of the screen under the cursor. The typed text
 * is returned only when OK is pressed; closing the dialog any other way returns an empty string.
 */
using System.Drawing;
using System.Windows.Forms;

namespace gstreamer15.Utilsd
{
    public static class Prompt
    {
        public static string Show(string text, string caption)
        {
            Form form = new Form();

            form.StartPosition = FormStartPosition.Manual;
            form.FormBorderStyle = FormBorderStyle.FixedDialog;

            // Get mouse position
            Point p = Cursor.Position;

            // center popup on cursor
            int x = p.X - form.Width / 2;
            int y = p.Y - form.Height / 2;

            // clamp inside screen
            var bounds = Screen.FromPoint(p).WorkingArea;

            if (x < bounds.Left) x = bounds.Left;
            if (y < bounds.Top) y = bounds.Top;
            if (x + form.Width > bounds.Right) x = bounds.Right - form.Width;
            if (y + form.Height > bounds.Bottom) y = bounds.Bottom - form.Height;

            form.Location = new Point(x, y);
            Label label = new Label()
            {
                Text = text,
                Dock = DockStyle.Top
            };

            TextBox txt = new TextBox()
            {
                Dock = DockStyle.Top
            };

            Button ok = new Button()
            {
                Text = "OK",
                Dock = DockStyle.Bottom
            };
            string result = "";

            ok.Click += (s, e) =>
            {
                result = txt.Text;
                form.Close();
            };

            // Docked controls are laid out starting from the last one added, so adding the textbox
            // before the label puts the label above it.
            form.Controls.Add(txt);
            form.Controls.Add(label);
            form.Controls.Add(ok);

            form.ShowDialog();
            // A form shown with ShowDialog is not disposed automatically when it closes.
            form.Dispose();

            return result;
        }
    }
}
