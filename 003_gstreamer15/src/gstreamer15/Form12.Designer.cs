namespace gstreamer15
{
    partial class Form12
    {
        private System.ComponentModel.IContainer components = null;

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
            this.button1 = new System.Windows.Forms.Button();
            this.peakmeterctrl = new Ernzo.WinForms.Controls.PeakMeterCtrl();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(213, 154);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 0;
            this.button1.Text = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // peakmeterctrl
            // 
            this.peakmeterctrl.BandsCount = 2;
            this.peakmeterctrl.ColorHigh = System.Drawing.Color.Red;
            this.peakmeterctrl.ColorHighBack = System.Drawing.Color.FromArgb(255, 150, 150);
            this.peakmeterctrl.ColorMedium = System.Drawing.Color.Yellow;
            this.peakmeterctrl.ColorMediumBack = System.Drawing.Color.FromArgb(255, 255, 150);
            this.peakmeterctrl.ColorNormal = System.Drawing.Color.Green;
            this.peakmeterctrl.ColorNormalBack = System.Drawing.Color.FromArgb(150, 255, 150);
            this.peakmeterctrl.FalloffColor = System.Drawing.Color.Red;
            this.peakmeterctrl.FalloffSpeed = 15;
            this.peakmeterctrl.GridColor = System.Drawing.Color.Gainsboro;
            this.peakmeterctrl.LEDCount = 50;
            this.peakmeterctrl.Location = new System.Drawing.Point(472, 32);
            this.peakmeterctrl.Name = "peakmeterctrl";
            this.peakmeterctrl.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.peakmeterctrl.Size = new System.Drawing.Size(26, 303);
            this.peakmeterctrl.TabIndex = 47;
            // 
            // Form12
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(590, 372);
            this.Controls.Add(this.peakmeterctrl);
            this.Controls.Add(this.button1);
            this.Name = "Form12";
            this.Text = "Form12";
            this.Load += new System.EventHandler(this.Form12_Load);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Button button1;
        private Ernzo.WinForms.Controls.PeakMeterCtrl peakmeterctrl;
    }
}
