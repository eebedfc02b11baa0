/*
 * Shows one image in a bordered panel, with its background colour and scale mode given as strings.
 * A caller passes startview an image file path, an HTML colour string and a scale mode name. The
 * panel applies these to a picture box that fills it, then records its own current size and
 * position. A right click on the picture builds a new context menu each time. The menu's combo box
 * sets the scale mode through the same name mapping as startview, and its colour item opens a
 * colour dialog for the picture's background.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace customcntrol
{
    class custompanelimage : Panel
    {
        /// <summary>
        /// Built in the constructor by appending "config" directly to the application base
        /// directory, with no separator inserted.
        /// </summary>
        private string path;
        PictureBox pic;
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// These four fields are filled from the panel's size and location by startview and stay
        /// zero until it runs.
        /// </summary>
        int height = 0;
        int width = 0;
        int x = 0;
        int y = 0;
        private int ledcount = 0;
        public custompanelimage()
        {
            path = System.AppDomain.CurrentDomain.BaseDirectory + "config";
            InitializeComponent();
            DoubleBuffered = true;
        }
        /// <summary>
        /// The picture box is docked to Fill, so it covers the whole panel. The right click handler
        /// is attached to the picture box, not to the panel.
        /// </summary>
        private void InitializeComponent()
        {
         
            this.components = new System.ComponentModel.Container();
            this.pic = new System.Windows.Forms.PictureBox();
            this.SuspendLayout();
            // 
            // pic
            // 
            this.pic.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pic.Location = new System.Drawing.Point(0, 0);
            this.pic.Name = "pic";
            this.pic.Size = new System.Drawing.Size(100, 100);
            this.pic.TabIndex = 0;
            this.pic.MouseUp += new System.Windows.Forms.MouseEventHandler(this.picPanel_CellMouseUp);
            this.pic.Visible = true;

            this.BackColor = System.Drawing.SystemColors.Control;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(pic);
            this.pic.BringToFront();

            this.MinimumSize = new System.Drawing.Size(120, 100);
            this.Size = new System.Drawing.Size(541, 356);
            this.ResumeLayout(false);
        }
        /// <summary>
        /// chname is read as an HTML colour string, prog as a scale mode name for getmode, and
        /// address as an image file path.
        /// </summary>
        public void startview(string address, string chname, string prog, string networkip, string networkname)
        {
            // The image is loaded last, so a missing image file still leaves the colour and scale
            // mode applied; an unparsable HTML colour skips the rest of this block. The size and
            // position below are still recorded.
            try
            {
                pic.BackColor = ColorTranslator.FromHtml(chname);
                pic.SizeMode = getmode(prog);
                pic.Image = Image.FromFile(address);
            }
            catch (Exception ex)
            { }
            height = Height;  //saving current height
            width = Width;   //saving current width
            x = Location.X;
            y = Location.Y;
        }
        /// <summary>
        /// Matches only the exact, case-sensitive enum names. Any other text, including null, falls
        /// through to Normal; for example "zoom" yields Normal, while "Zoom" yields Zoom.
        /// </summary>
        PictureBoxSizeMode getmode(string mode)
        {
            switch (mode)
            {
                case "AutoSize": return PictureBoxSizeMode.AutoSize;
                case "CenterImage": return PictureBoxSizeMode.CenterImage;
                case "Normal": return PictureBoxSizeMode.Normal;
                case "StretchImage": return PictureBoxSizeMode.StretchImage;
                case "Zoom": return PictureBoxSizeMode.Zoom;
            }
            return PictureBoxSizeMode.Normal;
        }
        /// <summary>
        /// The component container is disposed only on an explicit dispose, and any exception
        /// thrown here is swallowed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
                pic = null;
                base.Dispose(disposing);
            }
            catch (Exception ex)
            { }
        }
        // The menu of the last right click, disposed when the next one is built.
        ContextMenuStrip lastmenu;
        /// <summary>
        /// Only the right button opens the menu. Disposing the previous menu before building the
        /// new one means this handler keeps at most one menu alive.
        /// </summary>
        private void picPanel_CellMouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                lastmenu?.Dispose();
                ContextMenuStrip m = lastmenu = new ContextMenuStrip();
                ToolStripComboBox toolStripComboBox2 = new ToolStripComboBox();
                ToolStripMenuItem scaleModeToolStripMenuItem = new ToolStripMenuItem();
                scaleModeToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { toolStripComboBox2 });
                scaleModeToolStripMenuItem.Name = "removeToolStripMenuItem1";
                scaleModeToolStripMenuItem.Size = new System.Drawing.Size(175, 24);
                scaleModeToolStripMenuItem.Text = "Scale Mode";
                scaleModeToolStripMenuItem.Image = gstreamer15.Properties.Resources.scale;
                toolStripComboBox2.Items.AddRange(new object[] { "AutoSize", "CenterImage", "Normal", "StretchImage", "Zoom" });
                toolStripComboBox2.Size = new System.Drawing.Size(121, 28);
                toolStripComboBox2.Text = "Scale Mode";
                toolStripComboBox2.SelectedIndexChanged += new EventHandler(ToolStripComboBox2_SelectedIndexChanged);
                ToolStripMenuItem backgroundToolStripMenuItem = new ToolStripMenuItem();
                backgroundToolStripMenuItem.Name = "muteToolStripMenuItem1";
                backgroundToolStripMenuItem.Size = new System.Drawing.Size(175, 24);
                backgroundToolStripMenuItem.Text = "Background Color";
                backgroundToolStripMenuItem.Image = gstreamer15.Properties.Resources.background;
                backgroundToolStripMenuItem.Click += new EventHandler(this.BackgroundToolStripMenuItem_Click);
                m.Items.AddRange(new ToolStripItem[] { scaleModeToolStripMenuItem, backgroundToolStripMenuItem });
                m.Name = "contextMenuStrip1";
                m.Size = new System.Drawing.Size(176, 104);
                m.Show(pic, e.Location);
                m.Show(Cursor.Position);
            }
        }
        private void BackgroundToolStripMenuItem_Click(Object sender,EventArgs e)
        {
            // The dialog starts on red. The background changes only when the user confirms with
            // OK, and the dialog is disposed whatever the result.
            ColorDialog clr = new ColorDialog();
            clr.Color = Color.Red;
            if (clr.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                pic.BackColor = clr.Color;
            }
            clr.Dispose();
        }
        private void ToolStripComboBox2_SelectedIndexChanged(Object sender,EventArgs e)
        {
            try
            {
                // After a selection the combo text is one of the five names listed in the menu, so
                // getmode maps it exactly. Anything thrown here is swallowed.
                ToolStripComboBox comboTemp = sender as ToolStripComboBox;
                pic.SizeMode = getmode(comboTemp.Text);
            }
            catch (Exception ex)
            { }
            
        }

        /// <summary>
        /// Sizes the form to the full bounds of the given screen, then sets the start position to
        /// Manual so those coordinates are used when the form is shown.
        /// </summary>
        private void setFormLocation(Form form, Screen screen)
        {
            Rectangle r = screen.Bounds;

            form.SetBounds(r.X, r.Y, r.Width, r.Height);
            form.StartPosition = FormStartPosition.Manual;
        }
    }
}
