namespace gstreamer15
{
    partial class Online_Class
    {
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
            this.peakmeterctrl = new Ernzo.WinForms.Controls.PeakMeterCtrl();
            this.logo = new System.Windows.Forms.PictureBox();
            this.pan_main = new System.Windows.Forms.Panel();
            this.ddlcamera = new System.Windows.Forms.ComboBox();
            this.ddlmic = new System.Windows.Forms.ComboBox();
            this.Camera = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.btn_start = new FontAwesome.Sharp.IconButton();
            ((System.ComponentModel.ISupportInitialize)(this.logo)).BeginInit();
            this.pan_main.SuspendLayout();
            this.SuspendLayout();
            // 
            // peakmeterctrl
            // 
            this.peakmeterctrl.BandsCount = 2;
            this.peakmeterctrl.ColorHigh = System.Drawing.Color.Red;
            this.peakmeterctrl.ColorHighBack = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(150)))), ((int)(((byte)(150)))));
            this.peakmeterctrl.ColorMedium = System.Drawing.Color.Yellow;
            this.peakmeterctrl.ColorMediumBack = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(150)))));
            this.peakmeterctrl.ColorNormal = System.Drawing.Color.Green;
            this.peakmeterctrl.ColorNormalBack = System.Drawing.Color.FromArgb(((int)(((byte)(150)))), ((int)(((byte)(255)))), ((int)(((byte)(150)))));
            this.peakmeterctrl.FalloffColor = System.Drawing.Color.Red;
            this.peakmeterctrl.GridColor = System.Drawing.Color.Gainsboro;
            this.peakmeterctrl.LEDCount = 40;
            this.peakmeterctrl.Location = new System.Drawing.Point(658, 11);
            this.peakmeterctrl.Name = "peakmeterctrl";
            this.peakmeterctrl.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.peakmeterctrl.Size = new System.Drawing.Size(26, 361);
            this.peakmeterctrl.TabIndex = 49;
            // 
            // logo
            // 
            this.logo.BackColor = System.Drawing.Color.Transparent;
            this.logo.BackgroundImage = global::gstreamer15.Properties.Resources.camera_logo_800;
            this.logo.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.logo.Location = new System.Drawing.Point(4, 3);
            this.logo.MinimumSize = new System.Drawing.Size(40, 20);
            this.logo.Name = "logo";
            this.logo.Size = new System.Drawing.Size(100, 84);
            this.logo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.logo.TabIndex = 4;
            this.logo.TabStop = false;
            // 
            // pan_main
            // 
            this.pan_main.BackColor = System.Drawing.SystemColors.Control;
            this.pan_main.BackgroundImage = global::gstreamer15.Properties.Resources.images;
            this.pan_main.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pan_main.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pan_main.Controls.Add(this.logo);
            this.pan_main.Location = new System.Drawing.Point(12, 12);
            this.pan_main.Name = "pan_main";
            this.pan_main.Size = new System.Drawing.Size(640, 360);
            this.pan_main.TabIndex = 6;
            // 
            // ddlcamera
            // 
            this.ddlcamera.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlcamera.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ddlcamera.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ddlcamera.FormattingEnabled = true;
            this.ddlcamera.IntegralHeight = false;
            this.ddlcamera.Location = new System.Drawing.Point(111, 383);
            this.ddlcamera.Name = "ddlcamera";
            this.ddlcamera.Size = new System.Drawing.Size(286, 24);
            this.ddlcamera.TabIndex = 50;
            this.ddlcamera.SelectedIndexChanged += new System.EventHandler(this.ddlcamera_SelectedIndexChanged);
            // 
            // ddlmic
            // 
            this.ddlmic.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlmic.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ddlmic.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ddlmic.FormattingEnabled = true;
            this.ddlmic.IntegralHeight = false;
            this.ddlmic.Location = new System.Drawing.Point(111, 421);
            this.ddlmic.Name = "ddlmic";
            this.ddlmic.Size = new System.Drawing.Size(286, 24);
            this.ddlmic.TabIndex = 51;
            this.ddlmic.SelectedIndexChanged += new System.EventHandler(this.ddlmic_SelectedIndexChanged);
            // 
            // Camera
            // 
            this.Camera.AutoSize = true;
            this.Camera.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Camera.ForeColor = System.Drawing.Color.White;
            this.Camera.Location = new System.Drawing.Point(27, 386);
            this.Camera.Name = "Camera";
            this.Camera.Size = new System.Drawing.Size(57, 17);
            this.Camera.TabIndex = 52;
            this.Camera.Text = "Camera";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.White;
            this.label1.Location = new System.Drawing.Point(27, 423);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(29, 17);
            this.label1.TabIndex = 53;
            this.label1.Text = "Mic";
            // 
            // btn_start
            // 
            this.btn_start.BackColor = System.Drawing.Color.Red;
            this.btn_start.FlatAppearance.BorderSize = 0;
            this.btn_start.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btn_start.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btn_start.ForeColor = System.Drawing.Color.White;
            this.btn_start.IconChar = FontAwesome.Sharp.IconChar.Play;
            this.btn_start.IconColor = System.Drawing.Color.White;
            this.btn_start.IconFont = FontAwesome.Sharp.IconFont.Auto;
            this.btn_start.IconSize = 25;
            this.btn_start.Location = new System.Drawing.Point(546, 392);
            this.btn_start.Name = "btn_start";
            this.btn_start.Size = new System.Drawing.Size(96, 39);
            this.btn_start.TabIndex = 54;
            this.btn_start.Text = "Start";
            this.btn_start.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btn_start.UseVisualStyleBackColor = false;
            // 
            // Online_Class
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Gray;
            this.ClientSize = new System.Drawing.Size(741, 466);
            this.Controls.Add(this.btn_start);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.Camera);
            this.Controls.Add(this.ddlmic);
            this.Controls.Add(this.ddlcamera);
            this.Controls.Add(this.peakmeterctrl);
            this.Controls.Add(this.pan_main);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "Online_Class";
            this.Text = "Online_Class";
            this.Load += new System.EventHandler(this.Online_Class_Load);
            ((System.ComponentModel.ISupportInitialize)(this.logo)).EndInit();
            this.pan_main.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
