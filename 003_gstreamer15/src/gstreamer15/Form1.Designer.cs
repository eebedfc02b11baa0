namespace Encoder
{
    partial class Form1
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button btn_open;
        private System.Windows.Forms.Button btn_close;
        private System.Windows.Forms.Button btn_layouts;
        private System.Windows.Forms.Button btn_server;
        private System.Windows.Forms.Button btn_form4;
        private System.Windows.Forms.Button btn_form5;
        private System.Windows.Forms.Button btn_form12;
        private System.Windows.Forms.Button btn_form20;
        private System.Windows.Forms.Button btn_online;
        private System.Windows.Forms.ComboBox ddl_layout;
        private System.Windows.Forms.Label lbl_layout;
        private System.Windows.Forms.Label lbl_licence;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.btn_open = new System.Windows.Forms.Button();
            this.btn_close = new System.Windows.Forms.Button();
            this.btn_layouts = new System.Windows.Forms.Button();
            this.btn_server = new System.Windows.Forms.Button();
            this.btn_form4 = new System.Windows.Forms.Button();
            this.btn_form5 = new System.Windows.Forms.Button();
            this.btn_form12 = new System.Windows.Forms.Button();
            this.btn_form20 = new System.Windows.Forms.Button();
            this.btn_online = new System.Windows.Forms.Button();
            this.ddl_layout = new System.Windows.Forms.ComboBox();
            this.lbl_layout = new System.Windows.Forms.Label();
            this.lbl_licence = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lbl_layout
            // 
            this.lbl_layout.AutoSize = true;
            this.lbl_layout.Location = new System.Drawing.Point(12, 15);
            this.lbl_layout.Name = "lbl_layout";
            this.lbl_layout.Text = "Layout";
            // 
            // ddl_layout
            // 
            this.ddl_layout.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddl_layout.Location = new System.Drawing.Point(70, 12);
            this.ddl_layout.Name = "ddl_layout";
            this.ddl_layout.Size = new System.Drawing.Size(230, 21);
            this.ddl_layout.TabIndex = 0;
            // 
            // btn_open
            // 
            this.btn_open.Location = new System.Drawing.Point(12, 45);
            this.btn_open.Name = "btn_open";
            this.btn_open.Size = new System.Drawing.Size(92, 36);
            this.btn_open.TabIndex = 1;
            this.btn_open.Text = "Open Viewer";
            this.btn_open.UseVisualStyleBackColor = true;
            this.btn_open.Click += new System.EventHandler(this.btn_open_Click);
            // 
            // btn_close
            // 
            this.btn_close.Location = new System.Drawing.Point(112, 45);
            this.btn_close.Name = "btn_close";
            this.btn_close.Size = new System.Drawing.Size(92, 36);
            this.btn_close.TabIndex = 2;
            this.btn_close.Text = "Close Viewer";
            this.btn_close.UseVisualStyleBackColor = true;
            this.btn_close.Click += new System.EventHandler(this.btn_close_Click);
            // 
            // btn_layouts
            // 
            this.btn_layouts.Location = new System.Drawing.Point(212, 45);
            this.btn_layouts.Name = "btn_layouts";
            this.btn_layouts.Size = new System.Drawing.Size(92, 36);
            this.btn_layouts.TabIndex = 3;
            this.btn_layouts.Text = "Layouts";
            this.btn_layouts.UseVisualStyleBackColor = true;
            this.btn_layouts.Click += new System.EventHandler(this.btn_layouts_Click);
            // 
            // btn_server
            // 
            this.btn_server.Location = new System.Drawing.Point(12, 90);
            this.btn_server.Name = "btn_server";
            this.btn_server.Size = new System.Drawing.Size(92, 36);
            this.btn_server.TabIndex = 4;
            this.btn_server.Text = "Server";
            this.btn_server.UseVisualStyleBackColor = true;
            this.btn_server.Click += new System.EventHandler(this.btn_server_Click);
            // 
            // btn_form4
            // 
            this.btn_form4.Location = new System.Drawing.Point(112, 90);
            this.btn_form4.Name = "btn_form4";
            this.btn_form4.Size = new System.Drawing.Size(92, 36);
            this.btn_form4.TabIndex = 5;
            this.btn_form4.Text = "Tee Pads";
            this.btn_form4.UseVisualStyleBackColor = true;
            this.btn_form4.Click += new System.EventHandler(this.btn_form4_Click);
            // 
            // btn_form5
            // 
            this.btn_form5.Location = new System.Drawing.Point(212, 90);
            this.btn_form5.Name = "btn_form5";
            this.btn_form5.Size = new System.Drawing.Size(92, 36);
            this.btn_form5.TabIndex = 6;
            this.btn_form5.Text = "Discoverer";
            this.btn_form5.UseVisualStyleBackColor = true;
            this.btn_form5.Click += new System.EventHandler(this.btn_form5_Click);
            // 
            // btn_form12
            // 
            this.btn_form12.Location = new System.Drawing.Point(12, 135);
            this.btn_form12.Name = "btn_form12";
            this.btn_form12.Size = new System.Drawing.Size(92, 36);
            this.btn_form12.TabIndex = 7;
            this.btn_form12.Text = "Audio Level";
            this.btn_form12.UseVisualStyleBackColor = true;
            this.btn_form12.Click += new System.EventHandler(this.btn_form12_Click);
            // 
            // btn_form20
            // 
            this.btn_form20.Location = new System.Drawing.Point(112, 135);
            this.btn_form20.Name = "btn_form20";
            this.btn_form20.Size = new System.Drawing.Size(92, 36);
            this.btn_form20.TabIndex = 8;
            this.btn_form20.Text = "Effects";
            this.btn_form20.UseVisualStyleBackColor = true;
            this.btn_form20.Click += new System.EventHandler(this.btn_form20_Click);
            // 
            // btn_online
            // 
            this.btn_online.Location = new System.Drawing.Point(212, 135);
            this.btn_online.Name = "btn_online";
            this.btn_online.Size = new System.Drawing.Size(92, 36);
            this.btn_online.TabIndex = 9;
            this.btn_online.Text = "Online Class";
            this.btn_online.UseVisualStyleBackColor = true;
            this.btn_online.Click += new System.EventHandler(this.btn_online_Click);
            // 
            // lbl_licence
            // 
            this.lbl_licence.AutoSize = true;
            this.lbl_licence.Location = new System.Drawing.Point(12, 185);
            this.lbl_licence.Name = "lbl_licence";
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(316, 210);
            this.Controls.Add(this.btn_open);
            this.Controls.Add(this.btn_close);
            this.Controls.Add(this.btn_layouts);
            this.Controls.Add(this.btn_server);
            this.Controls.Add(this.btn_form4);
            this.Controls.Add(this.btn_form5);
            this.Controls.Add(this.btn_form12);
            this.Controls.Add(this.btn_form20);
            this.Controls.Add(this.btn_online);
            this.Controls.Add(this.ddl_layout);
            this.Controls.Add(this.lbl_layout);
            this.Controls.Add(this.lbl_licence);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "Form1";
            this.Text = "Multiviewer";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Form1_FormClosed);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
