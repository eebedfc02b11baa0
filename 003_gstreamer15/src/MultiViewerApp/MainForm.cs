/*
 * Shows a stored layout as a grid of numbered tiles on the canvas panel. When the form loads, the
 * combo box is filled with layout names from LayoutService. The load button reads the layout named
 * in the combo box into the layout field, and BuildLayout places one dark panel per cell. The
 * create button opens LayoutDesignerForm modally, then refreshes the list and rebuilds from the
 * current selection. Delete asks for confirmation, removes the named layout and refreshes the
 * list.
 */
using gstreamer15.Models;
using gstreamer15.Services;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MultiViewerApp
{
    public partial class MainForm : Form
    {
        ViewerLayout layout;
        public MainForm()
        {
            InitializeComponent();
        }

        private void button1_Click(object sender, EventArgs e)
        {

        }

        private void btnLoad_Click(object sender, EventArgs e)
        {
            LoadLayout();
        }

        private void btnDesign_Click(object sender, EventArgs e)
        {
            new LayoutDesignerForm()
                .ShowDialog();

            LoadLayoutList();

            LoadLayout();
        }

        private void btnRefresh_Click(object sender, EventArgs e)
        {
            LoadLayout();
        }

        void LoadLayout()
        {
            // The combo box is a DropDownList, so its Text is the selected layout name, or empty
            // when nothing is selected. When Load gives null, the canvas keeps the tiles it
            // already shows.
            layout =
                LayoutService.Load(
                    cmbLayouts.Text);

            if (layout == null)
                return;

            BuildLayout(layout);
        }

        void BuildLayout(
            ViewerLayout layout)
        {
            // Clearing first stops tiles from an earlier layout from stacking under the new ones;
            // the old tiles are disposed with the fonts made for their numbers.
            foreach (Control old in new System.Collections.ArrayList(canvas.Controls))
            {
                // Every tile BuildLayout adds holds its label as its only child, so Controls[0] is
                // that label. Its font is read before the tile is disposed so it can be released
                // afterwards.
                Font font = old.Controls[0].Font;
                old.Dispose();
                font.Dispose();
            }
            canvas.Controls.Clear();

            int rows =
                layout.Rows;

            int cols =
                layout.Columns;

            // Integer division splits the canvas evenly, and a layout with zero rows or columns
            // throws here. For a 959x521 canvas and a 2x2 layout, cells are 479 by 260 pixels.
            int cellWidth =
                canvas.Width / cols;

            int cellHeight =
                canvas.Height / rows;

            int gap = 2;

            int number = 1;

            foreach (
                CellConfig cfg
                in layout.Cells)
            {
                // The gap insets each tile by 2 pixels on every side. Tracing the 2x2 example, a
                // cell at column 1, row 0 with spans of 1 gets x 481, y 2, width 475 and height
                // 256.
                int x =
                    cfg.Column
                    * cellWidth
                    + gap;

                int y =
                    cfg.Row
                    * cellHeight
                    + gap;

                int width =
                    cfg.ColumnSpan
                    * cellWidth
                    - gap * 2;

                int height =
                    cfg.RowSpan
                    * cellHeight
                    - gap * 2;

                Panel pane =
                    new Panel();

                pane.BackColor =
                    Color.DarkBlue;

                pane.BorderStyle =
                    BorderStyle.FixedSingle;

                pane.Bounds =
                    new Rectangle(
                        x,
                        y,
                        width,
                        height);

                Label lbl =
                    new Label();

                // Tiles are numbered from 1 in the order of layout.Cells, not by their grid
                // position.
                lbl.Text =
                    number.ToString();

                lbl.ForeColor =
                    Color.White;

                lbl.Dock =
                    DockStyle.Fill;

                // Each label gets its own font, which the clearing loop at the top disposes when
                // the layout is rebuilt.
                lbl.Font =
                    new Font(
                        lbl.Font.FontFamily,
                        15,
                        FontStyle.Bold);

                lbl.TextAlign =
                    ContentAlignment.MiddleCenter;

                pane.Controls.Add(lbl);

                canvas.Controls.Add(pane);

                number++;
            }
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            LoadLayoutList();
        }

        void LoadLayoutList()
        {
            // The layout selected before stays selected while it is still in the list.
            string selected = cmbLayouts.Text;
            cmbLayouts.Items.Clear();

            var layouts =
                LayoutService.GetLayouts();

            foreach (
                var item
                in layouts)
                cmbLayouts.Items.Add(item);
            // The saved text is matched against the refreshed items. If it no longer matches any
            // item, nothing is selected.
            cmbLayouts.SelectedItem = selected;
        }

        private void btnLoad_Click_1(object sender, EventArgs e)
        {
            LoadLayout();
        }

        private void btnDesign_Click_1(object sender, EventArgs e)
        {
            // ShowDialog blocks, so the list refresh and rebuild run only after the designer has
            // closed.
            new LayoutDesignerForm().ShowDialog();

            LoadLayoutList();

            LoadLayout();
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            // Text is empty only when no layout is selected, because the DropDownList style allows
            // no typing.
            if (cmbLayouts.Text == "")
            {
                MessageBox.Show("Please select Layout", "ELLEVO Multiview",
                     MessageBoxButtons.OK,
                     MessageBoxIcon.Error);
            }

            else
            {

                DialogResult result = MessageBox.Show("Sure Want to delete this Layout?", "ELLEVO Multiview",
                     MessageBoxButtons.YesNo,
                     MessageBoxIcon.Question);

                if (result == DialogResult.Yes)
                {
                    LayoutService.Delete(cmbLayouts.Text);

                    // The list is refreshed after deleting, so it reflects the stored layouts. The
                    // canvas keeps showing whatever tiles were last built.
                    LoadLayoutList();


                }
            }
        }

        private void MainForm_Load_1(object sender, EventArgs e)
        {
            LoadLayoutList();
        }
    }
}
