namespace MultiViewerApp
{
    partial class MainForm
    {
        private System.Windows.Forms.Panel topPanel;
        private System.Windows.Forms.TableLayoutPanel tblViewer;
        private System.Windows.Forms.Button btnLoad;
        private System.Windows.Forms.Button btnDesign;
        private System.Windows.Forms.Button btnDelete;
        private System.Windows.Forms.Panel canvas;
        private System.Windows.Forms.ComboBox cmbLayouts;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.topPanel = new System.Windows.Forms.Panel();
            this.cmbLayouts = new System.Windows.Forms.ComboBox();
            this.btnLoad = new System.Windows.Forms.Button();
            this.btnDesign = new System.Windows.Forms.Button();
            this.btnDelete = new System.Windows.Forms.Button();
            this.tblViewer = new System.Windows.Forms.TableLayoutPanel();
            this.canvas = new System.Windows.Forms.Panel();
            this.topPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // topPanel
            // 
            this.topPanel.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.topPanel.Controls.Add(this.cmbLayouts);
            this.topPanel.Controls.Add(this.btnLoad);
            this.topPanel.Controls.Add(this.btnDesign);
            this.topPanel.Controls.Add(this.btnDelete);
            this.topPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.topPanel.Location = new System.Drawing.Point(0, 0);
            this.topPanel.Name = "topPanel";
            this.topPanel.Size = new System.Drawing.Size(959, 39);
            this.topPanel.TabIndex = 1;
            // 
            // cmbLayouts
            // 
            this.cmbLayouts.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbLayouts.FormattingEnabled = true;
            this.cmbLayouts.Location = new System.Drawing.Point(9, 9);
            this.cmbLayouts.Name = "cmbLayouts";
            this.cmbLayouts.Size = new System.Drawing.Size(139, 21);
            this.cmbLayouts.TabIndex = 3;
            // 
            // btnLoad
            // 
            this.btnLoad.Location = new System.Drawing.Point(157, 9);
            this.btnLoad.Name = "btnLoad";
            this.btnLoad.Size = new System.Drawing.Size(86, 22);
            this.btnLoad.TabIndex = 0;
            this.btnLoad.Text = "Load Layout";
            this.btnLoad.Click += new System.EventHandler(this.btnLoad_Click_1);
            // 
            // btnDesign
            // 
            this.btnDesign.Location = new System.Drawing.Point(254, 9);
            this.btnDesign.Name = "btnDesign";
            this.btnDesign.Size = new System.Drawing.Size(103, 22);
            this.btnDesign.TabIndex = 1;
            this.btnDesign.Text = "Create Layout";
            this.btnDesign.Click += new System.EventHandler(this.btnDesign_Click_1);
            // 
            // btnDelete
            // 
            this.btnDelete.Location = new System.Drawing.Point(370, 9);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(86, 22);
            this.btnDelete.TabIndex = 2;
            this.btnDelete.Text = "Delete";
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // tblViewer
            // 
            this.tblViewer.BackColor = System.Drawing.Color.Transparent;
            this.tblViewer.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.Single;
            this.tblViewer.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tblViewer.Location = new System.Drawing.Point(0, 39);
            this.tblViewer.Name = "tblViewer";
            this.tblViewer.Size = new System.Drawing.Size(39, 21);
            this.tblViewer.TabIndex = 0;
            // 
            // canvas
            // 
            this.canvas.BackColor = System.Drawing.SystemColors.WindowFrame;
            this.canvas.Dock = System.Windows.Forms.DockStyle.Fill;
            this.canvas.Location = new System.Drawing.Point(0, 39);
            this.canvas.Name = "canvas";
            this.canvas.Size = new System.Drawing.Size(959, 521);
            this.canvas.TabIndex = 2;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(959, 560);
            this.Controls.Add(this.canvas);
            this.Controls.Add(this.tblViewer);
            this.Controls.Add(this.topPanel);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainForm";
            this.Text = "Multiviewer layout";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.MainForm_Load_1);
            this.topPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
