/*
 * A settings dialog, owned by Encoder.Form1, for the streaming server's ports, protocol switches
 * and on/off state. On load it fills its controls from saved user settings, or from the field
 * defaults if none were saved. Apply Changes copies the controls into these fields and the owner's
 * fields, then saves user settings. It also overwrites fixed lines of config\rtspserver.yml and
 * finally kills and, if enabled, restarts every process named rtspserver. applyowner runs the same
 * path with the owner's values and needs an Owner of type Encoder.Form1.
 */
using FontAwesome.Sharp;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace gstreamer15
{
    public class server : Form
    {
        private CheckBox chk_hls;
        private CheckBox chk_rtmp;
        private CheckBox chk_rtsp;
        private CheckBox chk_remux;
        private Label label10;
        private NumericUpDown nu_hlsport;
        private Label label11;
        private NumericUpDown nu_rtmpport;
        private Label label12;
        private NumericUpDown nu_rtspport;
        private Button btn_rtsp;
        private CheckBox chk_rtspserver;
        private ToolTip tt_hlsremux;
        private ToolTip tt_rtsp;
        private ToolTip tt_rtmp;
        private ToolTip tt_hls;
        private ToolTip tt;
        private CheckBox chk_wecrtc;
        private Label label1;
        private NumericUpDown nu_webrtcport;
        private ToolTip tt_webrtc;

        /// <summary>
        /// Defaults used until settings are saved, then kept in step with the controls and the
        /// owner's matching fields.
        /// </summary>
        public int rtsp_port = 8554;
        public int rtmp_port = 1935;
        public int hls_port = 8888;
        public int webrtc_port = 8889;
        public bool isrtspserver = false;
        public bool isrtsp = true;
        public bool isrtmp = true;
        public bool ishls = true;
        public bool iswebrtc = true;
        public bool ishlsremux = true;

        public server()
        {
            InitializeComponent();
        }

        private void server_Load(object sender, EventArgs e)
        {

            // A nonzero saved RTSP port marks that settings were saved; the port controls allow a
            // minimum of 1, so any apply sets it.
            if (Properties.Settings.Default.rtsp_port != 0)
            {
                rtsp_port = Properties.Settings.Default.rtsp_port;
                rtmp_port = Properties.Settings.Default.rtmp_port;
                hls_port = Properties.Settings.Default.hls_port;
                webrtc_port = Properties.Settings.Default.webrtc_port;
                isrtspserver = Properties.Settings.Default.isenable;
                chk_rtsp.Checked = isrtsp = Properties.Settings.Default.isrtsp;
                chk_rtmp.Checked = isrtmp = Properties.Settings.Default.isrtmp;
                chk_hls.Checked = ishls = Properties.Settings.Default.ishls;
                chk_wecrtc.Checked =iswebrtc= Properties.Settings.Default.iswebrtc;
                chk_remux.Checked =ishlsremux= Properties.Settings.Default.ishlsremux;
            }
            // NumericUpDown throws if a value falls outside its 1 to 10000000 range.
            nu_rtmpport.Value = rtmp_port;
            nu_rtspport.Value = rtsp_port;
            nu_hlsport.Value = hls_port;
            nu_webrtcport.Value = webrtc_port;
            chk_rtspserver.Checked = isrtspserver;

            tt_hlsremux.SetToolTip(chk_remux, "By default, HLS is generated only when requested by a user.\n" +
                        "This option allows to generate it always, avoiding the delay between request and generation");
            tt_rtsp.SetToolTip(chk_rtsp, "Enable/Disable support for the RTSP protocol.\n" +
                                        "Need to set RTSP Port\n" +
                                        "rtsp://SERVER_IP:RTSP_PORT/STREAM_NAME");
            tt_rtmp.SetToolTip(chk_rtmp, "Enable/Disable support for the RTMP protocol.\n"+
                                        "Need to set RTMP Port\n" +
                                        "rtmp://SERVER_IP:RTMP_PORT/STREAM_NAME");
            tt_hls.SetToolTip(chk_hls, "Enable/Disable support for the HLS protocol.\n"+
                                        "Need to set HTTP Port\n" +
                                        "http://SERVER_IP:HLS_PORT/STREAM_NAME/index.m3u8");
            tt_webrtc.SetToolTip(chk_wecrtc, "Enable/Disable support for the WebRTC protocol.\n" +
                                        "Need to set HTTP Port\n" +
                                        "http://SERVER_IP:WEBRTC_PORT/STREAM_NAME");

        }

        private void btn_rtsp_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            // Throws InvalidCastException if the owner is another form type; a null Owner fails at
            // the next line instead.
            Encoder.Form1 f1 = (Encoder.Form1)this.Owner;

           // Each value is written to this form and to the owner in the same statement, so both
           // hold identical settings. The 10000000 maximum fits in an int.
           f1.rtsp_port = rtsp_port = (int)nu_rtspport.Value;
           f1.rtmp_port = rtmp_port = (int)nu_rtmpport.Value;
           f1.hls_port = hls_port =(int)nu_hlsport.Value;
           f1.webrtc_port = webrtc_port = (int)nu_webrtcport.Value;
           f1. isrtspserver = this.isrtspserver = chk_rtspserver.Checked;
           f1. isrtsp = isrtsp = chk_rtsp.Checked;
           f1.  isrtmp = isrtmp = chk_rtmp.Checked;
           f1.  ishls = ishls = chk_hls.Checked;
           f1.  iswebrtc = iswebrtc = chk_wecrtc.Checked;
           f1.ishlsremux = ishlsremux = chk_remux.Checked;
            // Runs only after every owner field holds the new values.
            f1.saveoutput();


            Properties.Settings.Default.rtsp_port = rtsp_port;
            Properties.Settings.Default.rtmp_port = rtmp_port;
            Properties.Settings.Default.hls_port = hls_port;
            Properties.Settings.Default.isenable = isrtspserver;
            Properties.Settings.Default.isrtsp = isrtsp;
            Properties.Settings.Default.isrtmp = isrtmp;
            Properties.Settings.Default.ishls = ishls;
            Properties.Settings.Default.ishlsremux = ishlsremux;
            Properties.Settings.Default.webrtc_port = webrtc_port;
            Properties.Settings.Default.iswebrtc = iswebrtc;
            Properties.Settings.Default.Save();

            var path = AppDomain.CurrentDomain.BaseDirectory + @"config\rtspserver.yml";
            var ss = File.ReadAllLines(path);
            var line = "rtspAddress: :" + rtsp_port;
            int no = 74;
            ss[no - 1] = line;

            // The file stores disable flags, so an enabled protocol writes "no".
            line = "rtspDisable: " + (isrtsp ? "no" : "yes");
            no = 62;
            ss[no - 1] = line;

            line = "rtmpDisable: " + (isrtmp ? "no" : "yes");
            no = 101;
            ss[no - 1] = line;
            line = "rtmpAddress: :" + rtmp_port;
            no = 103;
            ss[no - 1] = line;

            line = "hlsDisable: " + (ishls ? "no" : "yes");
            no = 121;
            ss[no - 1] = line;
            line = "hlsAddress: :" + hls_port;
            no = 123;
            ss[no - 1] = line;
            // Unlike the disable flags, this one is not inverted: checked writes "yes".
            line = "hlsAlwaysRemux: " + (ishlsremux ? "yes" : "no");
            no = 136;
            ss[no - 1] = line;

            line = "webrtcDisable: " + (iswebrtc ? "no" : "yes");
            no = 173;
            ss[no - 1] = line;
            line = "webrtcAddress: :" + webrtc_port;
            no = 175;
            ss[no - 1] = line;

            // Written before the restart so the new process reads the updated file.
            File.WriteAllLines(path, ss);
            isrtspserver = chk_rtspserver.Checked;
            checkrtsppreocess();
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }
        /// <summary>
        /// Applies the owner's server values as Apply Changes does, without showing the dialog
        /// (the web's reloadserver command).
        /// </summary>
        public void applyowner()
        {
            // Loads the owner's values into the controls because btn_rtsp_Click reads its settings
            // back from them.
            Encoder.Form1 f1 = (Encoder.Form1)this.Owner;
            nu_rtspport.Value = f1.rtsp_port;
            nu_rtmpport.Value = f1.rtmp_port;
            nu_hlsport.Value = f1.hls_port;
            nu_webrtcport.Value = f1.webrtc_port;
            chk_rtspserver.Checked = f1.isrtspserver;
            chk_rtsp.Checked = f1.isrtsp;
            chk_rtmp.Checked = f1.isrtmp;
            chk_hls.Checked = f1.ishls;
            chk_wecrtc.Checked = f1.iswebrtc;
            chk_remux.Checked = f1.ishlsremux;
            btn_rtsp_Click(this, EventArgs.Empty);
        }
        private void checkrtsppreocess()
        {
            // Stopping first means a restart replaces any running instance instead of adding a
            // second.
            if(chk_rtspserver.Checked)
            {
                stoprtspserver();
                startrtspserver();
            }
            else
            {
                stoprtspserver();
            }
        }

        private void startrtspserver()
        {
            try
            {
                // Quoted so a base directory with spaces reaches the executable as one argument.
                string path = "\"" + AppDomain.CurrentDomain.BaseDirectory + @"config\rtspserver.yml"+"\"";
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.FileName = AppDomain.CurrentDomain.BaseDirectory + @"config\rtspserver.exe";
                startInfo.Arguments = path;
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                startInfo.CreateNoWindow = true;
                startInfo.RedirectStandardError = false;
                // Shell execution is off, so the process starts directly with no window; start
                // failures are shown to the user instead of thrown.
                startInfo.UseShellExecute = false;
                Process proc = new Process();
                proc.StartInfo = startInfo;

                proc.Start();
            }catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Server Setting");
            }

        }
        private void stoprtspserver()
        {
            // Matches every process named rtspserver on the machine, not only one started here;
            // failures to kill one are swallowed so the loop goes on.
            Process[] processes = Process.GetProcessesByName("rtspserver");
            for (var i = 0; i < processes.Length; i++)
            {
                try
                {
                    processes[i].Kill();
                }
                catch (Exception)
                {
                   
                }
            }
        }

        /// <summary>
        /// Disposes the component container holding the tooltips before the base form cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

       

        /// <summary>
        /// Designer layout: each port control allows 1 to 10000000 and starts at 1 until
        /// server_Load sets real values.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(gstreamer15.server));
            this.chk_hls = new System.Windows.Forms.CheckBox();
            this.chk_rtmp = new System.Windows.Forms.CheckBox();
            this.chk_rtsp = new System.Windows.Forms.CheckBox();
            this.chk_remux = new System.Windows.Forms.CheckBox();
            this.label10 = new System.Windows.Forms.Label();
            this.nu_hlsport = new System.Windows.Forms.NumericUpDown();
            this.label11 = new System.Windows.Forms.Label();
            this.nu_rtmpport = new System.Windows.Forms.NumericUpDown();
            this.label12 = new System.Windows.Forms.Label();
            this.nu_rtspport = new System.Windows.Forms.NumericUpDown();
            this.btn_rtsp = new System.Windows.Forms.Button();
            this.chk_rtspserver = new System.Windows.Forms.CheckBox();
            this.tt_hlsremux = new System.Windows.Forms.ToolTip(this.components);
            this.tt_rtsp = new System.Windows.Forms.ToolTip(this.components);
            this.tt_rtmp = new System.Windows.Forms.ToolTip(this.components);
            this.tt_hls = new System.Windows.Forms.ToolTip(this.components);
            this.tt = new System.Windows.Forms.ToolTip(this.components);
            this.chk_wecrtc = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.nu_webrtcport = new System.Windows.Forms.NumericUpDown();
            this.tt_webrtc = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.nu_hlsport)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_rtmpport)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_rtspport)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_webrtcport)).BeginInit();
            this.SuspendLayout();
            // 
            // chk_hls
            // 
            this.chk_hls.AutoSize = true;
            this.chk_hls.Location = new System.Drawing.Point(22, 137);
            this.chk_hls.Name = "chk_hls";
            this.chk_hls.Size = new System.Drawing.Size(15, 14);
            this.chk_hls.TabIndex = 39;
            this.chk_hls.UseVisualStyleBackColor = true;
            // 
            // chk_rtmp
            // 
            this.chk_rtmp.AutoSize = true;
            this.chk_rtmp.Location = new System.Drawing.Point(22, 99);
            this.chk_rtmp.Name = "chk_rtmp";
            this.chk_rtmp.Size = new System.Drawing.Size(15, 14);
            this.chk_rtmp.TabIndex = 38;
            this.chk_rtmp.UseVisualStyleBackColor = true;
            // 
            // chk_rtsp
            // 
            this.chk_rtsp.AutoSize = true;
            this.chk_rtsp.Location = new System.Drawing.Point(22, 64);
            this.chk_rtsp.Name = "chk_rtsp";
            this.chk_rtsp.Size = new System.Drawing.Size(15, 14);
            this.chk_rtsp.TabIndex = 37;
            this.chk_rtsp.UseVisualStyleBackColor = true;
            // 
            // chk_remux
            // 
            this.chk_remux.AutoSize = true;
            this.chk_remux.ForeColor = System.Drawing.Color.White;
            this.chk_remux.Location = new System.Drawing.Point(299, 138);
            this.chk_remux.Name = "chk_remux";
            this.chk_remux.Size = new System.Drawing.Size(119, 17);
            this.chk_remux.TabIndex = 36;
            this.chk_remux.Text = "HLS Always Remux";
            this.chk_remux.UseVisualStyleBackColor = true;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label10.ForeColor = System.Drawing.Color.White;
            this.label10.Location = new System.Drawing.Point(41, 135);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(109, 15);
            this.label10.TabIndex = 34;
            this.label10.Text = "HTTP(HLS) Port";
            // 
            // nu_hlsport
            // 
            this.nu_hlsport.Location = new System.Drawing.Point(173, 135);
            this.nu_hlsport.Maximum = new decimal(new int[] {
            10000000,
            0,
            0,
            0});
            this.nu_hlsport.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nu_hlsport.Name = "nu_hlsport";
            this.nu_hlsport.Size = new System.Drawing.Size(120, 20);
            this.nu_hlsport.TabIndex = 35;
            this.nu_hlsport.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label11.ForeColor = System.Drawing.Color.White;
            this.label11.Location = new System.Drawing.Point(41, 98);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(76, 15);
            this.label11.TabIndex = 32;
            this.label11.Text = "RTMP Port";
            // 
            // nu_rtmpport
            // 
            this.nu_rtmpport.Location = new System.Drawing.Point(173, 98);
            this.nu_rtmpport.Maximum = new decimal(new int[] {
            10000000,
            0,
            0,
            0});
            this.nu_rtmpport.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nu_rtmpport.Name = "nu_rtmpport";
            this.nu_rtmpport.Size = new System.Drawing.Size(120, 20);
            this.nu_rtmpport.TabIndex = 33;
            this.nu_rtmpport.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label12.ForeColor = System.Drawing.Color.White;
            this.label12.Location = new System.Drawing.Point(42, 62);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(73, 15);
            this.label12.TabIndex = 30;
            this.label12.Text = "RTSP Port";
            // 
            // nu_rtspport
            // 
            this.nu_rtspport.Location = new System.Drawing.Point(174, 62);
            this.nu_rtspport.Maximum = new decimal(new int[] {
            10000000,
            0,
            0,
            0});
            this.nu_rtspport.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nu_rtspport.Name = "nu_rtspport";
            this.nu_rtspport.Size = new System.Drawing.Size(120, 20);
            this.nu_rtspport.TabIndex = 31;
            this.nu_rtspport.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // btn_rtsp
            // 
            this.btn_rtsp.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btn_rtsp.Location = new System.Drawing.Point(171, 217);
            this.btn_rtsp.Name = "btn_rtsp";
            this.btn_rtsp.Size = new System.Drawing.Size(109, 36);
            this.btn_rtsp.TabIndex = 29;
            this.btn_rtsp.Text = "Apply Changes";
            this.btn_rtsp.UseVisualStyleBackColor = true;
            this.btn_rtsp.Click += new System.EventHandler(this.btn_rtsp_Click);
            // 
            // chk_rtspserver
            // 
            this.chk_rtspserver.AutoSize = true;
            this.chk_rtspserver.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chk_rtspserver.Location = new System.Drawing.Point(175, 22);
            this.chk_rtspserver.Name = "chk_rtspserver";
            this.chk_rtspserver.Size = new System.Drawing.Size(103, 19);
            this.chk_rtspserver.TabIndex = 28;
            this.chk_rtspserver.Text = "Enable Server";
            this.chk_rtspserver.UseVisualStyleBackColor = true;
            // 
            // tt_hlsremux
            // 
            this.tt_hlsremux.AutoPopDelay = 10000;
            this.tt_hlsremux.InitialDelay = 500;
            this.tt_hlsremux.IsBalloon = true;
            this.tt_hlsremux.ReshowDelay = 100;
            this.tt_hlsremux.ToolTipTitle = "HLS Always Remux";
            // 
            // tt_rtsp
            // 
            this.tt_rtsp.AutoPopDelay = 10000;
            this.tt_rtsp.InitialDelay = 500;
            this.tt_rtsp.IsBalloon = true;
            this.tt_rtsp.ReshowDelay = 100;
            this.tt_rtsp.ToolTipTitle = "RTSP";
            // 
            // tt_rtmp
            // 
            this.tt_rtmp.AutoPopDelay = 10000;
            this.tt_rtmp.InitialDelay = 500;
            this.tt_rtmp.IsBalloon = true;
            this.tt_rtmp.ReshowDelay = 100;
            this.tt_rtmp.ToolTipTitle = "RTMP";
            // 
            // tt_hls
            // 
            this.tt_hls.AutoPopDelay = 10000;
            this.tt_hls.InitialDelay = 500;
            this.tt_hls.IsBalloon = true;
            this.tt_hls.ReshowDelay = 100;
            this.tt_hls.ToolTipTitle = "HLS";
            // 
            // tt
            // 
            this.tt.AutoPopDelay = 10000;
            this.tt.InitialDelay = 500;
            this.tt.IsBalloon = true;
            this.tt.ReshowDelay = 100;
            this.tt.ToolTipTitle = "HLS Always Remux";
            // 
            // chk_wecrtc
            // 
            this.chk_wecrtc.AutoSize = true;
            this.chk_wecrtc.Location = new System.Drawing.Point(21, 177);
            this.chk_wecrtc.Name = "chk_wecrtc";
            this.chk_wecrtc.Size = new System.Drawing.Size(15, 14);
            this.chk_wecrtc.TabIndex = 42;
            this.chk_wecrtc.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.White;
            this.label1.Location = new System.Drawing.Point(41, 175);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(92, 15);
            this.label1.TabIndex = 40;
            this.label1.Text = "WebRTC Port";
            // 
            // nu_webrtcport
            // 
            this.nu_webrtcport.Location = new System.Drawing.Point(173, 175);
            this.nu_webrtcport.Maximum = new decimal(new int[] {
            10000000,
            0,
            0,
            0});
            this.nu_webrtcport.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nu_webrtcport.Name = "nu_webrtcport";
            this.nu_webrtcport.Size = new System.Drawing.Size(120, 20);
            this.nu_webrtcport.TabIndex = 41;
            this.nu_webrtcport.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // tt_webrtc
            // 
            this.tt_webrtc.AutoPopDelay = 10000;
            this.tt_webrtc.InitialDelay = 500;
            this.tt_webrtc.IsBalloon = true;
            this.tt_webrtc.ReshowDelay = 100;
            this.tt_webrtc.ToolTipTitle = "HLS";
            // 
            // server
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.WindowFrame;
            this.ClientSize = new System.Drawing.Size(482, 267);
            this.Controls.Add(this.chk_wecrtc);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.nu_webrtcport);
            this.Controls.Add(this.chk_hls);
            this.Controls.Add(this.chk_rtmp);
            this.Controls.Add(this.chk_rtsp);
            this.Controls.Add(this.chk_remux);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.nu_hlsport);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.nu_rtmpport);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.nu_rtspport);
            this.Controls.Add(this.btn_rtsp);
            this.Controls.Add(this.chk_rtspserver);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "server";
            this.Text = "Server Setting";
            this.Load += new System.EventHandler(this.server_Load);
            ((System.ComponentModel.ISupportInitialize)(this.nu_hlsport)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_rtmpport)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_rtspport)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nu_webrtcport)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        private System.ComponentModel.IContainer components = null;
    }
}
