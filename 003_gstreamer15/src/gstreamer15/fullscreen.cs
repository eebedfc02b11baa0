using System.Drawing;
using System.Windows.Forms;

namespace gstreamer15
{
    /// <summary>
    /// Borderless window (placed on the second screen by Form19.showfulscreen) playing one UDP
    /// source in a custompanelfullscreen, which closes this form on double-click or Escape.
    /// </summary>
    public class fullscreen : Form
    {
        private custompanelfullscreen panel;

        public fullscreen(string address, string chname, int prog)
        {
            this.FormBorderStyle = FormBorderStyle.None;
            this.BackColor = Color.Black;
            this.Text = chname;
            this.panel = new custompanelfullscreen();
            this.panel.Dock = DockStyle.Fill;
            this.Controls.Add(this.panel);
            this.Load += (s, e) => this.panel.startview(address, chname, prog);
        }
    }
}
