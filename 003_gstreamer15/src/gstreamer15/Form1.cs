using gstreamer15;
using gstreamer15.Models;
using gstreamer15.Services;
using MyApplication.Licensing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;

namespace Encoder
{
    /// <summary>
    /// Main window: starts behind the licence check, opens and closes the viewer (Form19), opens the
    /// screens nothing else opens, and runs the web's commands sent to 127.0.0.1:5557.
    /// </summary>
    public partial class Form1 : Form
    {
        // Streaming server values; the server dialog sets them and calls saveoutput.
        public int rtsp_port = 8554;
        public int rtmp_port = 1935;
        public int hls_port = 8888;
        public int webrtc_port = 8889;
        public bool isrtspserver = false;
        public bool isrtsp = true;
        public bool isrtmp = true;
        public bool ishls = true;
        public bool iswebrtc = true;
        public bool ishlsremux = false;
        /// <summary>
        /// True while the viewer is open; the viewer sets it back to false when it closes.
        /// </summary>
        public bool isclose = false;
        Form19 viewer;
        int nowindow = 4;
        bool isalarm = false;
        // Message id a second copy broadcasts (Program.cs); stays 0 where user32 is absent (Mono).
        int showme = 0;
        TcpListener listener;
        string basepath = AppDomain.CurrentDomain.BaseDirectory;

        public Form1()
        {
            InitializeComponent();
            try
            {
                showme = NativeMethods.WM_SHOWME;
            }
            catch (TypeInitializationException) { }
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            LicenseResult lic = LocalLicenseManager.Check();
            if (!lic.CanRun)
            {
                MessageBox.Show(lic.Message, "Multiviewer");
                this.Close();
                return;
            }
            lbl_licence.Text = lic.Message;
            Directory.CreateDirectory(basepath + "Log");
            Directory.CreateDirectory(basepath + @"web\App_Data");
            loadsetting();
            updatetext();
            listener = new TcpListener(IPAddress.Loopback, 5557);
            listener.Start();
            new Thread(listen) { IsBackground = true }.Start();
        }

        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (listener != null) listener.Stop();
        }

        protected override void WndProc(ref Message m)
        {
            if (showme != 0 && m.Msg == showme)
            {
                if (WindowState == FormWindowState.Minimized)
                    WindowState = FormWindowState.Normal;
                Activate();
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// Reads the window count, alarm switch and streaming server values from config\config.xml.
        /// </summary>
        private void loadsetting()
        {
            XElement c = XDocument.Load(basepath + @"config\config.xml").Element("configs").Element("config");
            nowindow = Convert.ToInt32((string)c.Element("nowindow"));
            isalarm = Convert.ToBoolean((string)c.Element("isalarm"));
            isrtspserver = Convert.ToBoolean((string)c.Element("isserver"));
            isrtsp = Convert.ToBoolean((string)c.Element("isrtsp"));
            rtsp_port = port(c.Element("rtsp_port"), rtsp_port);
            isrtmp = Convert.ToBoolean((string)c.Element("isrtmp"));
            rtmp_port = port(c.Element("rtmp_port"), rtmp_port);
            ishls = Convert.ToBoolean((string)c.Element("ishls"));
            hls_port = port(c.Element("hls_port"), hls_port);
            iswebrtc = Convert.ToBoolean((string)c.Element("iswebrtc"));
            webrtc_port = port(c.Element("webrtc_port"), webrtc_port);
            ishlsremux = Convert.ToBoolean((string)c.Element("ishlsremux"));
        }

        // A port the web saved empty or not a number keeps the value in force.
        private static int port(XElement value, int current)
        {
            return int.TryParse((string)value, out int p) ? p : current;
        }

        /// <summary>
        /// Writes the streaming server values into config\config.xml under the names the web uses.
        /// </summary>
        public void saveoutput()
        {
            string path = basepath + @"config\config.xml";
            XDocument doc = XDocument.Load(path);
            XElement c = doc.Element("configs").Element("config");
            c.SetElementValue("isserver", isrtspserver);
            c.SetElementValue("isrtsp", isrtsp);
            c.SetElementValue("rtsp_port", rtsp_port);
            c.SetElementValue("isrtmp", isrtmp);
            c.SetElementValue("rtmp_port", rtmp_port);
            c.SetElementValue("ishls", ishls);
            c.SetElementValue("hls_port", hls_port);
            c.SetElementValue("iswebrtc", iswebrtc);
            c.SetElementValue("webrtc_port", webrtc_port);
            c.SetElementValue("ishlsremux", ishlsremux);
            doc.Save(path);
        }

        /// <summary>
        /// Refreshes the buttons and the layout list, e.g. once the viewer has closed.
        /// </summary>
        public void updatetext()
        {
            btn_open.Enabled = !isclose;
            btn_close.Enabled = isclose;
            string picked = ddl_layout.Text;
            ddl_layout.Items.Clear();
            ddl_layout.Items.Add("");
            ddl_layout.Items.AddRange(LayoutService.GetLayouts().ToArray());
            ddl_layout.SelectedIndex = Math.Max(0, ddl_layout.Items.IndexOf(picked));
        }

        /// <summary>
        /// A uniform grid of n cells: rows is the largest divisor of n not above its square root.
        /// </summary>
        private static ViewerLayout gridlayout(int n)
        {
            int rows = 1;
            for (int d = 1; d * d <= n; d++)
                if (n % d == 0) rows = d;
            ViewerLayout layout = new ViewerLayout { Rows = rows, Columns = n / rows };
            for (int i = 0; i < n; i++)
                layout.Cells.Add(new CellConfig { Row = i / layout.Columns, Column = i % layout.Columns });
            return layout;
        }

        /// <summary>
        /// Channel i's profile: config\i.xml (written by the web) where it exists, else the cell's own fields.
        /// </summary>
        private CellConfig readprofile(int i, CellConfig cell)
        {
            string path = basepath + @"config\" + i + ".xml";
            if (!File.Exists(path))
                return cell;
            XElement p = XDocument.Load(path).Root.Element("profile");
            return new CellConfig
            {
                Row = cell.Row, Column = cell.Column, RowSpan = cell.RowSpan, ColumnSpan = cell.ColumnSpan,
                srctype = (string)p.Element("src_type"), InputUrl = (string)p.Element("source"), channelname = (string)p.Element("name"),
                video_id = (string)p.Element("video_id"), audio_id = (string)p.Element("audio_id"), progid = (string)p.Element("prog_id"),
                prog_name = (string)p.Element("prog_name"), iface = (string)p.Element("ifacename"), ifaceip = (string)p.Element("ifaceip")
            };
        }

        /// <summary>
        /// Writes the web's status file web\App_Data\id.json (1-based) for a channel; the tiles only update it.
        /// </summary>
        private void writestatus(int id, CellConfig cell)
        {
            var status = new Dictionary<string, string>
            {
                { "ID", id.ToString() }, { "type", cell.srctype }, { "source", cell.InputUrl }, { "chname", cell.channelname },
                { "black_status", "" }, { "freeze_status", "" }, { "audio_status", "" }, { "io_status", "" },
                { "last_update", DateTime.Now.ToString("dd MMM yyyy HH:mm:ss") }
            };
            File.WriteAllText(basepath + @"web\App_Data\" + id + ".json", JsonConvert.SerializeObject(status, Formatting.Indented));
        }

        /// <summary>
        /// Opens the viewer on the picked layout (or the grid of config.xml's nowindow cells), one
        /// channel per cell in the fields Form19 reads for each source type.
        /// </summary>
        private void openviewer()
        {
            ViewerLayout layout = ddl_layout.SelectedIndex > 0 ? LayoutService.Load(ddl_layout.Text) : gridlayout(nowindow);
            // fullscreenwindow walks Rows x Columns, so merged layouts get empty slots up to that count.
            int n = Math.Max(layout.Cells.Count, layout.Rows * layout.Columns);
            viewer = new Form19(this);
            viewer.layout = layout;
            viewer.row = layout.Rows;
            viewer.col = layout.Columns;
            viewer.isalarm = isalarm;
            viewer.srctype = new string[n];
            viewer.channelpath = new string[n];
            viewer.channelname = new string[n];
            viewer.channelprog = new string[n];
            viewer.channelifacename = new string[n];
            viewer.channelifaceip = new string[n];
            viewer.parameter = new string[n];
            for (int i = 0; i < n; i++)
            {
                CellConfig cell = readprofile(i, i < layout.Cells.Count ? layout.Cells[i] : new CellConfig());
                string type = cell.srctype.ToUpper();
                bool local = type == "CLOCK" || type == "LOG" || type == "IMAGE";
                viewer.srctype[i] = cell.srctype;
                viewer.channelpath[i] = type == "DECKLINK" ? cell.video_id : local ? cell.audio_id : cell.InputUrl;
                viewer.channelname[i] = local ? cell.video_id : cell.channelname;
                viewer.channelprog[i] = type == "DECKLINK" ? cell.audio_id : cell.progid;
                viewer.channelifacename[i] = cell.iface;
                viewer.channelifaceip[i] = cell.ifaceip;
                viewer.parameter[i] = cell.video_id;
                if (viewer.channelpath[i] != "")
                    writestatus(i + 1, cell);
            }
            isclose = true;
            viewer.Show();
            updatetext();
        }

        /// <summary>
        /// Closes and reopens the viewer when it is open, so new profiles and settings take effect.
        /// </summary>
        private void rebuild()
        {
            if (!isclose)
                return;
            viewer.Close();
            openviewer();
        }

        /// <summary>
        /// One command per connection: UTF-8 JSON {"command": ..., "id": ...}, read to the end of the stream.
        /// </summary>
        private void listen()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    using (client)
                    {
                        client.ReceiveTimeout = 15000;
                        JObject msg = JObject.Parse(new StreamReader(client.GetStream(), Encoding.UTF8).ReadToEnd());
                        BeginInvoke(new MethodInvoker(() => runcommand((string)msg["command"], (int)msg["id"])));
                    }
                }
                catch (Exception) { }
            }
        }

        private void runcommand(string command, int id)
        {
            switch (command)
            {
                case "reload":
                    CellConfig cell = readprofile(id - 1, new CellConfig());
                    if (cell.srctype != "") writestatus(id, cell);
                    rebuild();
                    break;
                case "fullscreen":
                    if (isclose) viewer.fullscreenwindow(id);
                    break;
                case "showfulscreen":
                    if (isclose)
                    {
                        int.TryParse(viewer.channelprog[id - 1], out int prog);
                        viewer.showfulscreen(viewer.channelpath[id - 1], viewer.channelname[id - 1], prog);
                    }
                    break;
                case "exitfullscreen":
                    if (isclose) viewer.exitfullscreen();
                    break;
                case "resetconfig":
                    foreach (XElement profile in XDocument.Load(basepath + @"config\reload.xml").Descendants("profile"))
                        new XDocument(new XElement("xml", profile)).Save(basepath + @"config\" + ((int)profile.Element("ID") - 1) + ".xml");
                    rebuild();
                    break;
                case "reloadsetting":
                case "reloadmail":
                    loadsetting();
                    rebuild();
                    break;
                case "reloadserver":
                    loadsetting();
                    using (server dlg = new server())
                    {
                        dlg.Owner = this;
                        dlg.applyowner();
                    }
                    break;
            }
        }

        private void btn_open_Click(object sender, EventArgs e)
        {
            openviewer();
        }

        private void btn_close_Click(object sender, EventArgs e)
        {
            if (isclose) viewer.Close();
        }

        private void btn_layouts_Click(object sender, EventArgs e)
        {
            MultiViewerApp.MainForm layouts = new MultiViewerApp.MainForm();
            layouts.FormClosed += (s, a) => updatetext();
            layouts.Show();
        }

        private void btn_server_Click(object sender, EventArgs e)
        {
            // server.cs takes its Encoder.Form1 from Owner.
            new server().Show(this);
        }

        private void btn_form4_Click(object sender, EventArgs e)
        {
            new Form4().Show();
        }

        private void btn_form5_Click(object sender, EventArgs e)
        {
            new Form5().Show();
        }

        private void btn_form12_Click(object sender, EventArgs e)
        {
            new Form12().Show();
        }

        private void btn_form20_Click(object sender, EventArgs e)
        {
            new Form20().Show();
        }

        private void btn_online_Click(object sender, EventArgs e)
        {
            new Online_Class().Show();
        }
    }
}
