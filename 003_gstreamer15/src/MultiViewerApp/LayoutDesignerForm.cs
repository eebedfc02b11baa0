/*
 * Lets the user split a black canvas into a grid of rows by columns, merge and split cells, attach
 * channel settings to a cell, and save the result as a named layout. The `cells` list is the model
 * behind the grid. Every edit (Rebuild, drag-resize, typed merge, unmerge, channel assignment)
 * changes that list and then calls `BuildGrid`, which throws away the panels and draws new ones
 * from it. A right-click on a cell stores its top-left position in `currentRow`/`currentCol`, and
 * the context-menu actions read those values afterward. Merges remove the cells that the enlarged
 * area covers, and `FillFreeCells` puts 1×1 cells back into any gaps, so the grid stays covered.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using gstreamer15.Models;
using gstreamer15.Services;
using gstreamer15.Utilsd;

namespace MultiViewerApp
{
    public class LayoutDesignerForm : Form
    {
        /// <summary>
        /// Screen position of the pointer when a handle drag began, paired with the panel's bounds
        /// at that moment, so each move is measured from the drag's start.
        /// </summary>
        Point startMouse;
        Rectangle originalBounds;
        /// <summary>
        /// The Save button checks this folder, next to the executable, for an existing
        /// `&lt;name&gt;.json` before it overwrites.
        /// </summary>
        private static string folder =
    Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "layouts");
        Panel topPanel;
        Panel mainPanel;
        NumericUpDown numRows;
        NumericUpDown numCols;
        Button btnBuild;
        Button btnSave;
        Label lblRows;
        Label lblCols;
        /// <summary>
        /// Holds the row and column counts that every pixel calculation divides by; the Cells
        /// property is filled only at save time.
        /// </summary>
        ViewerLayout layout = new ViewerLayout();
        /// <summary>
        /// Each entry is identified by its top-left Row/Column. Every lookup by position
        /// (`AssignChannel`, `unmergeCell`, `ResizeCell`) matches on that corner, not on covered
        /// positions.
        /// </summary>
        List<CellConfig> cells = new List<CellConfig>();
        ContextMenuStrip cellMenu = new ContextMenuStrip();
        /// <summary>
        /// Set by a right-click on a cell label and read by the context-menu handlers; -1 means no
        /// cell has been clicked yet.
        /// </summary>
        int currentRow = -1, currentCol = -1;
        Panel canvas = new Panel();
        /// <summary>
        /// True only between a handle's MouseDown and MouseUp; `resizeTarget` is the gray cell
        /// panel that owns that handle.
        /// </summary>
        bool isResizing = false;
        Panel resizeTarget = null;
        private IContainer components = null;

        public LayoutDesignerForm()
        {
            // The order matters: the controls must exist before `createcell` reads the row and
            // column boxes, and the canvas must sit in mainPanel before `BuildGrid` measures it.
            // Until the form lays out, the canvas size may be small, so the Resize handler redraws
            // later.
            InitializeComponent();
            InitContextMenu();
            InitCanvas();
            createcell();
            BuildGrid();
        }

        private void btnBuild_Click(object sender, EventArgs e)
        {
            createcell();
            BuildGrid();
        }

        void InitCanvas()
        {
            canvas.Dock = DockStyle.Fill;
            canvas.BackColor = Color.Black;
            mainPanel.Controls.Add(canvas);
            // Every window resize redraws the grid, so cell pixel sizes follow the canvas while
            // the stored spans stay the same.
            this.Resize += (s, e) => BuildGrid();
        }
        void createcell()
        {
            // This discards all spans and assigned channels and refills the grid with 1×1 cells
            // for the current row and column counts, which become the grid's size until the next
            // rebuild.
            layout.Rows = (int)numRows.Value;
            layout.Columns = (int)numCols.Value;
            cells.Clear();
            for (int r = 0; r < numRows.Value; r++)
            {
                for (int c = 0; c < numCols.Value; c++)
                {
                    // Titles use zero-based indices, so row 0, column 2 gets "CH 0-2".
                    cells.Add(new CellConfig
                    {
                        Row = r,
                        Column = c,
                        RowSpan = 1,
                        ColumnSpan = 1,
                        Title = $"CH {r}-{c}"
                    });
                }
            }
        }
        void InitContextMenu()
        {
            var add = new ToolStripMenuItem("Add / Change URL");
            var merge = new ToolStripMenuItem("Merge Cell (Resize)");
            var remove = new ToolStripMenuItem("Reset Cell");
            var unmerge = new ToolStripMenuItem("Unmerge Cell");

            // Each handler acts on the last right-clicked cell, not on where the menu itself was
            // opened.
            add.Click += (s, e) => AssignChannel(currentRow, currentCol);
            merge.Click += (s, e) => ResizeCell(currentRow, currentCol);
            unmerge.Click += (s, e) => unmergeCell(currentRow, currentCol);

            cellMenu.Items.Add(add);
            cellMenu.Items.Add(merge);
            cellMenu.Items.Add(unmerge);
        }
        void ResetCell(int r, int c)
        {
        }

        void BuildGrid()
        {
            int rows = layout.Rows;
            int cols = layout.Columns;

            // The old panels are disposed with their labels and handles.
            foreach (Control old in canvas.Controls.Cast<Control>().ToList()) old.Dispose();
            canvas.Controls.Clear();
            // Integer division leaves any remainder unused at the right and bottom. For example, a
            // 1432-pixel canvas over 4 columns gives 358-pixel cells with 0 left over, and over 3
            // columns gives 477 with 1 pixel left. The minimum of 1 on the row and column boxes
            // keeps both divisors from being zero.
            int cellWidth = canvas.Width / cols;
            int cellHeight = canvas.Height / rows;

            foreach(var cell in cells)
            {
                // A cell's pixel box is its grid origin times the cell size, stretched by its
                // spans. Column 1 with ColumnSpan 2 at 358 pixels wide covers x 358 to 1074.
                int x = cell.Column * cellWidth;
                int y = cell.Row * cellHeight;
                int w = cell.ColumnSpan * cellWidth;
                int h = cell.RowSpan * cellHeight;
                Panel p = CreatePanel(cell);
                p.Bounds = new Rectangle(x, y, w, h);
                Label lbl = new Label
                {
                    Text = cell.Title,
                    ForeColor = Color.White,
                    Dock = DockStyle.Fill,
                    TextAlign = ContentAlignment.MiddleCenter
                };

                // The lambda captures the cell object, so Row and Column are read at click time,
                // after any later span edits to that same object.
                lbl.MouseDown += (s, e) =>
                {
                    if (e.Button == MouseButtons.Right)
                    {
                        currentRow = cell.Row;
                        currentCol = cell.Column;
                        cellMenu.Show(lbl, e.Location);
                    }
                };

                p.Controls.Add(lbl);
                canvas.Controls.Add(p);
            }

            // Serial labels go on after every panel exists, because numbering searches the canvas
            // for each cell's panel.
            UpdateSerialNumbers();

        }

        /// <summary>
        /// Reports whether any cell's span covers (r, c), not only whether a cell starts there. A
        /// 2×2 cell at (0,0) makes (1,1) occupied.
        /// </summary>
        bool IsOccupied(int r, int c)
        {
            return cells.Any(x =>
                r >= x.Row && r < x.Row + x.RowSpan &&
                c >= x.Column && c < x.Column + x.ColumnSpan);
        }
        /// <summary>
        /// The Tag ties each panel back to its `CellConfig`. Drag-resize reads the Tag to find
        /// which cell to change, and serial numbering matches panels to cells by it.
        /// </summary>
        Panel CreatePanel(CellConfig cell)
        {
            Panel p = new Panel();
            p.BackColor = Color.Gray;
            p.BorderStyle = BorderStyle.FixedSingle;
            p.Tag = cell;

            Panel handle = new Panel();
            handle.Size = new Size(12, 12);
            handle.BackColor = Color.Red;
            handle.Cursor = Cursors.SizeNWSE;
            // The handle is placed against the panel's default size. Anchoring it to the bottom
            // and right keeps that 2-pixel gap from the corner once `BuildGrid` sets the real
            // bounds.
            handle.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            handle.Location = new Point(p.Width - 14, p.Height - 14);

            handle.MouseDown += Handle_MouseDown;
            handle.MouseMove += Handle_MouseMove;
            handle.MouseUp += Handle_MouseUp;

            p.Controls.Add(handle);
            return p;
        }
        void Handle_MouseDown(object sender, MouseEventArgs e)
        {
            isResizing = true;
            Panel handle = sender as Panel;
            resizeTarget = handle.Parent as Panel;
            // Screen coordinates are used because the handle itself moves as the panel grows, so
            // positions relative to the handle would drift during the drag.
            startMouse = Cursor.Position;
            originalBounds = resizeTarget.Bounds;
        }

        void Handle_MouseMove(object sender, MouseEventArgs e)
        {
            if (!isResizing || resizeTarget == null) return;

            Point current = Cursor.Position;
            int dx = current.X - startMouse.X;
            int dy = current.Y - startMouse.Y;

            // The panel follows the pointer with a 50-pixel floor on each side. Starting at 358
            // wide, a drag of +400 gives 758, and a drag of -350 stops at 50.
            resizeTarget.Width = Math.Max(50, originalBounds.Width + dx);
            resizeTarget.Height = Math.Max(50, originalBounds.Height + dy);
        }
        /// <summary>
        /// Turns the freehand pixel size into whole spans, applies the change to the cell's spans
        /// and the other cells in the grid, then redraws so the panel snaps back to grid lines.
        /// </summary>
        void Handle_MouseUp(object sender, MouseEventArgs e)
        {
            if (!isResizing || resizeTarget == null) return;

            isResizing = false;

            var cell = resizeTarget.Tag as CellConfig;
            if (cell == null) return;

            int oldRow = cell.RowSpan;
            int oldCol = cell.ColumnSpan;

            int cellWidth = canvas.Width / layout.Columns;
            int cellHeight = canvas.Height / layout.Rows;

            // Spans round down. 758 / 358 gives 2, and anything under one cell still keeps a span
            // of 1.
            int newColSpan = Math.Max(1, resizeTarget.Width / cellWidth);
            int newRowSpan = Math.Max(1, resizeTarget.Height / cellHeight);

            // The span is clipped to the grid edge. A cell at column 3 of 4 that is dragged to
            // span 2 keeps span 1.
            if (cell.Column + newColSpan > layout.Columns)
                newColSpan = layout.Columns - cell.Column;

            if (cell.Row + newRowSpan > layout.Rows)
                newRowSpan = layout.Rows - cell.Row;

            // Growth in either direction deletes every other cell that overlaps the new area,
            // including any channel settings those cells held.
            if (newRowSpan > oldRow || newColSpan > oldCol)
            {
                cells.RemoveAll(x =>
                    (x.Row != cell.Row || x.Column != cell.Column) &&
                    Overlap(cell.Row, cell.Column, newRowSpan, newColSpan,
                            x.Row, x.Column, x.RowSpan, x.ColumnSpan)
                );
            }

            cell.ColumnSpan = newColSpan;
            cell.RowSpan = newRowSpan;

          
            // When the cell shrinks, positions in the old area that fall outside the new area and
            // have no covering cell get fresh 1×1 cells. Both this branch and the growth branch
            // run if one dimension grew while the other shrank.
            if (newRowSpan < oldRow || newColSpan < oldCol)
            {
                for (int r = cell.Row; r < cell.Row + oldRow; r++)
                {
                    for (int c = cell.Column; c < cell.Column + oldCol; c++)
                    {
                        if (r >= cell.Row && r < cell.Row + newRowSpan &&
                            c >= cell.Column && c < cell.Column + newColSpan)
                            continue;

                        bool exists = cells.Any(x =>
                            r >= x.Row && r < x.Row + x.RowSpan &&
                            c >= x.Column && c < x.Column + x.ColumnSpan);

                        if (!exists)
                        {
                            cells.Add(new CellConfig
                            {
                                Row = r,
                                Column = c,
                                RowSpan = 1,
                                ColumnSpan = 1,
                                Title = $"CH {r}-{c}"
                            });
                        }
                    }
                }
            }
            // What a removed cell covered outside the new area gets 1×1 cells again.
            FillFreeCells();
            resizeTarget = null;
            BuildGrid();
        }

        /// <summary>
        /// Every grid position that no cell's span covers gets a 1×1 cell.
        /// </summary>
        void FillFreeCells()
        {
            for (int r = 0; r < layout.Rows; r++)
                for (int c = 0; c < layout.Columns; c++)
                    if (!IsOccupied(r, c)) AddCell(r, c);
        }

        /// <summary>
        /// Skips only when a cell already starts at exactly (r, c), and leaves the spans at
        /// `CellConfig`'s own defaults.
        /// </summary>
        void AddCell(int r, int c)
        {
            if (cells.Any(x => x.Row == r && x.Column == c)) return;

            cells.Add(new CellConfig
            {
                Row = r,
                Column = c,
                Title = $"CH {r}-{c}"
            });

        }

        void AssignChannel(int r, int c)
        {
            // The right-clicked position is always a cell's top-left corner, so this finds the
            // clicked cell itself.
            var existing = cells.FirstOrDefault(cellitem => cellitem.Row == r && cellitem.Column == c);

            var frm = new MultiViewerApp.Utilsd.setting(existing);
            frm.StartPosition = FormStartPosition.Manual;
            frm.FormBorderStyle = FormBorderStyle.FixedDialog;
            // Get mouse position
            Point mouse = Cursor.Position;
            // Calculate position (slightly offset like before)
            int newX = mouse.X - frm.Width / 2;
            // The dialog is centered on the pointer, then pushed back inside the working area of
            // that screen. With the pointer at x 100 and a 400-wide dialog, newX is -100 and
            // becomes `screen.Left`.
            int newY = mouse.Y - frm.Height / 2;
            // Keep inside screen (important)
            Rectangle screen = Screen.FromPoint(mouse).WorkingArea;
            if (newX < screen.Left)
                newX = screen.Left;

            if (newY < screen.Top)
                newY = screen.Top;

            if (newX + frm.Width > screen.Right)
                newX = screen.Right - frm.Width;

            if (newY + frm.Height > screen.Bottom)
                newY = screen.Bottom - frm.Height;

            // Set position BEFORE showing
            frm.Location = new Point(newX, newY);
            CellConfig result;
            if (frm.ShowDialog() == DialogResult.OK)
            {
                result = frm.ResultCell;
            }
            else
                return;

            // Cancel or a null result leaves the cell untouched and skips the redraw.
            if (result == null) return;

            if (existing == null)
            {
                existing = new CellConfig { Row = r, Column = c };
                cells.Add(existing);
            }

            // The grid label shows the channel name and URL joined by " - ". The other fields are
            // copied one by one into the existing object, so its position and spans stay as they
            // were.
            existing.Title = result.channelname + " - " + result.InputUrl;
            existing.srctype = result.srctype;
            existing.InputUrl = result.InputUrl;
            existing.channelname = result.channelname;
            existing.video_id = result.video_id;
            existing.audio_id = result.audio_id;
            existing.progid = result.progid;
            existing.prog_name = result.prog_name;
            existing.iface = result.iface;
            existing.ifaceip = result.ifaceip;

            BuildGrid();
        }
        /// <summary>
        /// Returns a merged cell to 1×1 and puts 1×1 cells back in the rest of its old area. A cell
        /// that is already 1×1 causes no change and no redraw.
        /// </summary>
        void unmergeCell(int r, int c)
        {
            var cell = cells.FirstOrDefault(x => x.Row == r && x.Column == c);
            if (cell == null) return;

            if (cell.ColumnSpan > 1 || cell.RowSpan > 1)
            {
                int oldRow = cell.RowSpan;
                int oldCol = cell.ColumnSpan;

                cell.ColumnSpan = 1;
                cell.RowSpan = 1;

                for (int row = r; row < r + oldRow; row++)
                {
                    for (int col = c; col < c + oldCol; col++)
                    {
                        // The existence test matches only a cell starting at that exact position,
                        // unlike `IsOccupied`.
                        if (row == r && col == c) continue;

                        bool exists = cells.Any(x =>
                            x.Row == row && x.Column == col);

                        if (!exists)
                        {
                            cells.Add(new CellConfig
                            {
                                Row = row,
                                Column = col,
                                RowSpan = 1,
                                ColumnSpan = 1,
                                Title = $"CH {row}-{col}"
                            });
                        }
                    }
                }

                BuildGrid();
            }
        }

        /// <summary>
        /// The menu item labelled Merge. On a 1×1 cell it applies the typed size; on a cell that
        /// already spans more than one position, it only splits that cell back into 1×1 cells.
        /// </summary>
        void ResizeCell(int r, int c)
        {
            var cell = cells.FirstOrDefault(x => x.Row == r && x.Column == c);
            if (cell == null) return;

            // The input is read as columns x rows: "3x2" gives colSpan 3 and rowSpan 2. Extra
            // parts after the second are ignored, and an uppercase "X" does not split, so the
            // method returns, as it does for a size below 1.
            string input = Prompt.Show("Enter size (2x2)", "Resize");
            if (string.IsNullOrWhiteSpace(input)) return;

            var parts = input.Split('x');
            int colSpan, rowSpan;
            if (parts.Length < 2 || !int.TryParse(parts[0], out colSpan) || !int.TryParse(parts[1], out rowSpan) || colSpan < 1 || rowSpan < 1)
                return;

            int oldRow = cell.RowSpan;
            int oldCol = cell.ColumnSpan;

            // The entered size is not used in this branch. To give a merged cell a new size, use
            // Merge once to split it and again with the size.
            if (oldRow > 1 || oldCol > 1)
            {
                int startRow = cell.Row;
                int startCol = cell.Column;

                // reset current
                cell.RowSpan = 1;
                cell.ColumnSpan = 1;

                for (int row = startRow; row < startRow + oldRow; row++)
                {
                    for (int col = startCol; col < startCol + oldCol; col++)
                    {
                        // skip current cell
                        if (row == startRow && col == startCol) continue;

                        // check if already exists
                        bool exists = cells.Any(x =>
                            x.Row == row && x.Column == col);

                        // add if missing
                        if (!exists)
                        {
                            cells.Add(new CellConfig
                            {
                                Row = row,
                                Column = col,
                                RowSpan = 1,
                                ColumnSpan = 1,
                                Title = $"CH {row}-{col}"
                            });
                        }
                    }
                }

                BuildGrid();
                return;
            }


            // Boundary check
            if (c + colSpan > layout.Columns || r + rowSpan > layout.Rows)
            {
                // On a 4-column grid, a cell at column 3 asking for 2 columns gives 3 + 2 = 5 > 4,
                // so it is rejected without any change.
                MessageBox.Show("Out of bounds!");
                return;
            }

            // Remove overlaps
            cells.RemoveAll(x =>
                (x.Row != r || x.Column != c) &&
                Overlap(r, c, rowSpan, colSpan,
                        x.Row, x.Column, x.RowSpan, x.ColumnSpan)
            );

            // Merge
            cell.ColumnSpan = colSpan;
            cell.RowSpan = rowSpan;

            // What a removed cell covered outside the merged area gets 1×1 cells again.
            FillFreeCells();

            BuildGrid();
        }
        /// <summary>
        /// Numbers cells from 1 in row-major order of their top-left corners. A count is given per
        /// cell, not per grid position: a 2×2 grid whose first row is merged shows 1, 2, 3.
        /// </summary>
        void UpdateSerialNumbers()
        {
            int serial = 1;
            var ordered = cells.OrderBy(x => x.Row).ThenBy(x => x.Column).ToList();

            foreach (var cell in ordered)
            {
                // Matching is by reference to the Tag object, so only panels drawn from the
                // current list entries are numbered.
                var panel = canvas.Controls.OfType<Panel>()
                    .FirstOrDefault(p => p.Tag == cell);

                if (panel == null) continue;

                var oldSerial = panel.Controls.OfType<Label>()
                    .FirstOrDefault(x => x.Tag?.ToString() == "SERIAL");

                if (oldSerial != null)
                    panel.Controls.Remove(oldSerial);

                Label lbl = new Label();
                lbl.Tag = "SERIAL";
                lbl.Text = serial.ToString();
                lbl.Width = 30; lbl.Height = 20;
                lbl.Location = new Point(2, 2);
                lbl.BackColor = Color.Black;
                lbl.ForeColor = Color.White;
                lbl.TextAlign = ContentAlignment.MiddleCenter;

                panel.Controls.Add(lbl);
                // Brought to the front so the top-left badge is drawn over the cell's fill-docked
                // title label.
                lbl.BringToFront();

                serial++;
            }
        }


        /// <summary>
        /// Treats spans as half-open ranges, so cells that only share an edge do not overlap.
        /// Columns 0–1 (start 0, span 2) and column 2 give 0 + 2 &gt; 2, which is false.
        /// </summary>
        bool Overlap(int r1, int c1, int rs1, int cs1,
                     int r2, int c2, int rs2, int cs2)
        {
            return (r1 + rs1 > r2) && (r2 + rs2 > r1) &&
                   (c1 + cs1 > c2) && (c2 + cs2 > c1);
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            string name = Prompt.Show("Enter layout name:", "Save");
            if (string.IsNullOrWhiteSpace(name)) return;

            // Only this path is checked for an existing file; writing the file is left to
            // `LayoutService.Save`, which is given the name.
            string path = Path.Combine(folder, name + ".json");

            if (File.Exists(path))
            {
                DialogResult result = MessageBox.Show("Layout name already exist. want to override?", "ELLEVO Multiview", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result == DialogResult.No)
                {
                    return;
                }
            }

            var orderedCells = cells.OrderBy(x => x.Row).ThenBy(x => x.Column).ToList();
            // Saves row-major copies of every cell, so the stored layout does not share objects
            // with the designer's list, which keeps being edited.
            layout.Cells = orderedCells.Select(x => new CellConfig
            {
                Row = x.Row,
                Column = x.Column,
                RowSpan = x.RowSpan,
                ColumnSpan = x.ColumnSpan,
                Title = x.Title,
                srctype = x.srctype,
                channelname = x.channelname,
                InputUrl = x.InputUrl,
                video_id = x.video_id,
                audio_id = x.audio_id,
                progid = x.progid,
                prog_name = x.prog_name,
                iface  = x.iface,
                ifaceip = x.ifaceip
            }).ToList();

            LayoutService.Save(layout,name);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// The row and column boxes allow 1 to 10, with 4 as the default, which keeps `BuildGrid`'s
        /// divisors nonzero. mainPanel is added before topPanel, so the top strip docks first and
        /// the fill panel takes the rest.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(LayoutDesignerForm));
            topPanel = new Panel();
            lblRows = new Label();
            numRows = new NumericUpDown();
            lblCols = new Label();
            numCols = new NumericUpDown();
            btnBuild = new Button();
            btnSave = new Button();
            mainPanel = new Panel();
            topPanel.SuspendLayout();
            ((ISupportInitialize)numRows).BeginInit();
            ((ISupportInitialize)numCols).BeginInit();
            this.SuspendLayout();
            // 
            // topPanel
            // 
            topPanel.BackColor = SystemColors.ScrollBar;
            topPanel.Controls.Add(lblRows);
            topPanel.Controls.Add(numRows);
            topPanel.Controls.Add(lblCols);
            topPanel.Controls.Add(numCols);
            topPanel.Controls.Add(btnBuild);
            topPanel.Controls.Add(btnSave);
            topPanel.Dock = DockStyle.Top;
            topPanel.Location = new Point(0, 0);
            topPanel.Name = "topPanel";
            topPanel.Size = new Size(1432, 44);
            topPanel.TabIndex = 2;
            // 
            // lblRows
            // 
            lblRows.ForeColor = Color.Black;
            lblRows.Location = new Point(10, 15);
            lblRows.Name = "lblRows";
            lblRows.Size = new Size(38, 23);
            lblRows.TabIndex = 0;
            lblRows.Text = "Rows:";
            // 
            // numRows
            // 
            numRows.Location = new Point(56, 14);
            numRows.Maximum = 10;
            numRows.Minimum = 1;
            numRows.Name = "numRows";
            numRows.Size = new Size(120, 20);
            numRows.TabIndex = 1;
            numRows.Value = 4;
            // 
            // lblCols
            // 
            lblCols.ForeColor = Color.Black;
            lblCols.Location = new Point(216, 15);
            lblCols.Name = "lblCols";
            lblCols.Size = new Size(47, 23);
            lblCols.TabIndex = 2;
            lblCols.Text = "Cols:";
            // 
            // numCols
            // 
            numCols.Location = new Point(269, 13);
            numCols.Maximum = 10;
            numCols.Minimum = 1;
            numCols.Name = "numCols";
            numCols.Size = new Size(120, 20);
            numCols.TabIndex = 3;
            numCols.Value = 4;
            // 
            // btnBuild
            // 
            btnBuild.Location = new Point(427, 11);
            btnBuild.Name = "btnBuild";
            btnBuild.Size = new Size(75, 23);
            btnBuild.TabIndex = 4;
            btnBuild.Text = "Rebuild";
            btnBuild.Click += new EventHandler(btnBuild_Click);
            // 
            // btnSave
            // 
            btnSave.Location = new Point(517, 11);
            btnSave.Name = "btnSave";
            btnSave.Size = new Size(75, 23);
            btnSave.TabIndex = 5;
            btnSave.Text = "Save";
            btnSave.Click += new EventHandler(btnSave_Click);
            // 
            // mainPanel
            // 
            mainPanel.BackColor = SystemColors.WindowFrame;
            mainPanel.Dock = DockStyle.Fill;
            mainPanel.Location = new Point(0, 44);
            mainPanel.Name = "mainPanel";
            mainPanel.Size = new Size(1432, 749);
            mainPanel.TabIndex = 0;
            // 
            // LayoutDesignerForm
            // 
            this.ClientSize = new Size(1432, 793);
            this.Controls.Add(mainPanel);
            this.Controls.Add(topPanel);
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.Name = "LayoutDesignerForm";
            this.Text = "Multiviewer Layout Designer";
            this.WindowState = FormWindowState.Maximized;
            topPanel.ResumeLayout(false);
            ((ISupportInitialize)numRows).EndInit();
            ((ISupportInitialize)numCols).EndInit();
            this.ResumeLayout(false);
        }
    }
}
