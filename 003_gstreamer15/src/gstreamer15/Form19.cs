/*
 * Builds a borderless multiviewer grid of stream panels and keeps them running. The caller fills
 * the per-channel arrays and layout before the form loads. Form19_Load then creates one panel per
 * layout cell, picking the panel class from the source type string and naming it "vv" plus the
 * cell's row and column, and finally enables timer1. The first tick of timer1 finds each stream
 * panel by that name and starts it, then leaves the timer off. Later, the reinit methods swap a
 * named panel for a fresh one of the same kind; fullscreenwindow, exitfullscreen and stopaudio
 * walk the panels to change their view or silence them; and the closing handlers report back to
 * the owning Form1.
 */
using Encoder;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Reflection;
using System.Security.Cryptography;
using gstreamer15.Models;

namespace gstreamer15
{
    public partial class Form19 : Form
    {
        /// <summary>
        /// Per-channel arrays read in step with each other. Entry n of each belongs to the n-th
        /// entry of layout.Cells, so every array read for a cell needs at least as many entries as
        /// srctype, whose length decides how many cells are filled.
        /// </summary>
        public string[] channelname;
        public string[] channelpath;
        public string[] channelprog;
        public string[] channelifacename;
        public string[] channelifaceip;
        public string[] parameter;
        /// <summary>
        /// Source type per cell. It is upper-cased before comparison, so matching against UDP,
        /// AUDIO-UDP, RTMP, RTSP, HLS, SRT, DECKLINK, CLOCK and LOG ignores case. In Form19_Load
        /// any other value gets an image panel.
        /// </summary>
        public string[] srctype;
        /// <summary>
        /// Grid description read by Form19_Load and timer1_Tick. Both dereference it without a
        /// check, so it must be set before the form loads.
        /// </summary>
        public ViewerLayout layout;
        /// <summary>
        /// Grid size used only by fullscreenwindow and exitfullscreen, to rebuild panel names and
        /// to index srctype. Form19_Load takes its grid from layout instead, so these need to match
        /// layout for the names to line up.
        /// </summary>
        public int row = 2;
        public int col = 2;
        /// <summary>
        /// Set only by the constructor that takes a Form1. Both close handlers dereference it, so a
        /// form built with the parameterless constructor has it null when it closes.
        /// </summary>
        Encoder.Form1 owner;
        /// <summary>
        /// Copied into each panel's isalarm when that panel is created in Form19_Load or in a
        /// reinit method. Changing it afterwards leaves existing panels as they were until they are
        /// rebuilt.
        /// </summary>
        public bool isalarm = false;
        public Form19()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Keeps the owning Form1 so the close handlers can update it.
        /// </summary>
        public Form19(Encoder.Form1 OWN)
        {

            InitializeComponent();
            this.DoubleBuffered = true;
            owner = OWN;
        }
        private void button1_Click(object sender, EventArgs e)
        {
        }


        /// <summary>
        /// Silences the panel types that carry audio. For each panel class, OfType picks the form's
        /// direct child controls of that type and stopaudio is called on each. Clock, log and image
        /// panels are not visited, and panels nested inside other controls are not reached.
        /// </summary>
        public void stopaudio()
        {
            foreach (customcntrol.custompanel ctrl in this.Controls.OfType<customcntrol.custompanel>())
            {
                ctrl.stopaudio();
            }

            foreach (customcntrol.custompanelrtmp ctrl in this.Controls.OfType<customcntrol.custompanelrtmp>())
            {
                ctrl.stopaudio();
            }
            foreach (customcntrol.custompanelhls ctrl in this.Controls.OfType<customcntrol.custompanelhls>())
            {
                ctrl.stopaudio();
            }
            foreach (customcntrol.custompanelsrt ctrl in this.Controls.OfType<customcntrol.custompanelsrt>())
            {
                ctrl.stopaudio();
            }

            foreach (customcntrol.custompaneldecklink ctrl in this.Controls.OfType<customcntrol.custompaneldecklink>())
            {
                ctrl.stopaudio();
            }
            foreach (customcntrol.custompanelaudio ctrl in this.Controls.OfType<customcntrol.custompanelaudio>())
            {
                ctrl.stopaudio();
            }
            foreach (customcntrol.custompanelrtsp ctrl in this.Controls.OfType<customcntrol.custompanelrtsp>())
            {
                ctrl.stopaudio();
            }
        }
        public void reinitrtmp(string name, string path, string cname, int height = 0, int width = 0, int x = 0, int y = 0, int ledcount = 0, bool isbeep = false, int idx = -1)
        {
            // The lookup runs on the calling thread, before the thread check. Find(...)[0] throws
            // IndexOutOfRangeException if no control has this name, and the cast throws if the
            // control found is not an RTMP panel.
            customcntrol.custompanelrtmp mm = (customcntrol.custompanelrtmp)this.Controls.Find(name, true)[0];
            if (this.InvokeRequired)
            {
                // Invoke blocks the calling thread until the swap has finished on the UI thread.
                this.Invoke(new MethodInvoker(delegate
                {
                    this.Controls.Remove(mm);
                    // The old panel's io_status value at key idx + 1 is read after removal but
                    // before Dispose. It is written to the new panel once its stream has started,
                    // so the status survives the swap. With the default idx of -1 the key is 0.
                    string status = mm.readstatus(idx + 1, "io_status");
                    mm.Dispose();
                    customcntrol.custompanelrtmp prom2 = new customcntrol.custompanelrtmp();
                    prom2.Name = name;
                    prom2.Size = new System.Drawing.Size(width, height);
                    prom2.audiometer.LEDCount = ledcount;
                    prom2.Location = new System.Drawing.Point(x, y);
                    prom2.isalarm = isalarm;
                    // The new panel is added to Controls before startviewreinit, so it already has
                    // the form as parent when its stream starts.
                    this.Controls.Add(prom2);
                    prom2.startviewreinit(path, cname, idx);
                    prom2.changesetting(idx + 1, "io_status", status);
                    // isbeep only makes the new panel call playerror, and only after the stream
                    // has been started.
                    if (isbeep) prom2.playerror();

                }));
            }
            else
            {
                // Same steps as the Invoke branch, run directly because the caller is already on
                // the UI thread.
                this.Controls.Remove(mm);
                string status = mm.readstatus(idx + 1, "io_status");

                mm.Dispose();




                customcntrol.custompanelrtmp prom2 = new customcntrol.custompanelrtmp();
                prom2.Name = name;
                prom2.Size = new System.Drawing.Size(width, height);
                prom2.audiometer.LEDCount = ledcount;
                prom2.Location = new System.Drawing.Point(x, y);
                prom2.isalarm = isalarm;
                this.Controls.Add(prom2);
                prom2.startviewreinit(path, cname, idx);
                prom2.changesetting(idx + 1, "io_status", status);
                if (isbeep) prom2.playerror();

            }
        }
        /// <summary>
        /// Same swap as reinitrtmp, but for an RTSP panel, and the new panel is started with
        /// startview rather than startviewreinit. The io_status value is carried from the old panel
        /// to the new one in the same order.
        /// </summary>
        public void reinitrtsp(string name, string path, string cname, int height = 0, int width = 0, int x = 0, int y = 0, int ledcount = 0, bool isbeep = false, int idx = -1)
        {
            customcntrol.custompanelrtsp mm = (customcntrol.custompanelrtsp)this.Controls.Find(name, true)[0];
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(delegate
                {
                    this.Controls.Remove(mm);
                    string status = mm.readstatus(idx + 1, "io_status");
                    mm.Dispose();
                    customcntrol.custompanelrtsp prom2 = new customcntrol.custompanelrtsp();
                    prom2.Name = name;
                    prom2.Size = new System.Drawing.Size(width, height);
                    prom2.audiometer.LEDCount = ledcount;
                    prom2.Location = new System.Drawing.Point(x, y);
                    prom2.isalarm = isalarm;
                    this.Controls.Add(prom2);
                    prom2.startview(path, cname, idx);
                    prom2.changesetting(idx + 1, "io_status", status);
                    if (isbeep) prom2.playerror();

                }));
            }
            else
            {
                this.Controls.Remove(mm);
                string status = mm.readstatus(idx + 1, "io_status");

                mm.Dispose();




                customcntrol.custompanelrtsp prom2 = new customcntrol.custompanelrtsp();
                prom2.Name = name;
                prom2.Size = new System.Drawing.Size(width, height);
                prom2.audiometer.LEDCount = ledcount;
                prom2.Location = new System.Drawing.Point(x, y);
                prom2.isalarm = isalarm;
                this.Controls.Add(prom2);
                prom2.startview(path, cname, idx);
                prom2.changesetting(idx + 1, "io_status", status);
                if (isbeep) prom2.playerror();

            }
        }
        /// <summary>
        /// Same swap for an HLS panel, started through startviewinit. io_status is again read
        /// before Dispose and written after the start.
        /// </summary>
        public void reinithls(string name, string path, string cname, int height = 0, int width = 0, int x = 0, int y = 0, int ledcount = 0, bool isbeep = false, int idx = -1)
        {
            customcntrol.custompanelhls mm = (customcntrol.custompanelhls)this.Controls.Find(name, true)[0];
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(delegate
                {
                    this.Controls.Remove(mm);
                    string status = mm.readstatus(idx + 1, "io_status");
                    mm.Dispose();
                    customcntrol.custompanelhls prom2 = new customcntrol.custompanelhls();
                    prom2.Name = name;
                    prom2.Size = new System.Drawing.Size(width, height);
                    prom2.audiometer.LEDCount = ledcount;
                    prom2.Location = new System.Drawing.Point(x, y);
                    prom2.isalarm = isalarm;
                    this.Controls.Add(prom2);
                    prom2.startviewinit(path, cname, idx);
                    prom2.changesetting(idx + 1, "io_status", status);
                    if (isbeep) prom2.playerror();

                }));
            }
            else
            {
                this.Controls.Remove(mm);
                string status = mm.readstatus(idx + 1, "io_status");

                mm.Dispose();




                customcntrol.custompanelhls prom2 = new customcntrol.custompanelhls();
                prom2.Name = name;
                prom2.Size = new System.Drawing.Size(width, height);
                prom2.audiometer.LEDCount = ledcount;
                prom2.Location = new System.Drawing.Point(x, y);
                prom2.isalarm = isalarm;
                this.Controls.Add(prom2);
                prom2.startviewinit(path, cname, idx);
                prom2.changesetting(idx + 1, "io_status", status);
                if (isbeep) prom2.playerror();

            }
        }

        /// <summary>
        /// Swaps an SRT panel the way reinitrtmp does, but no io_status value is carried across.
        /// The new panel's startview always gets -1 as its last argument, whatever idx the caller
        /// passes.
        /// </summary>
        public void reinitsrt(string name, string path, string cname, int height = 0, int width = 0, int x = 0, int y = 0, int ledcount = 0, bool isbeep = false, int idx = -1)
        {
            customcntrol.custompanelsrt prom = (customcntrol.custompanelsrt)this.Controls.Find(name, true)[0];
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(delegate
                {
                    this.Controls.Remove(prom);
                    prom.Dispose();
                    customcntrol.custompanelsrt prom2 = new customcntrol.custompanelsrt();
                    prom2.Name = name;
                    prom2.Size = new System.Drawing.Size(width, height);
                    prom2.audiometer.LEDCount = ledcount;
                    prom2.Location = new System.Drawing.Point(x, y);
                    prom2.isalarm = isalarm;
                    this.Controls.Add(prom2);
                    prom2.startview(path, cname, -1);
                    if (isbeep) prom2.playerror();

                }));
            }
            else
            {
                this.Controls.Remove(prom);
                prom.Dispose();
                customcntrol.custompanelsrt prom2 = new customcntrol.custompanelsrt();
                prom2.Name = name;
                prom2.Size = new System.Drawing.Size(width, height);
                prom2.audiometer.LEDCount = ledcount;
                prom2.Location = new System.Drawing.Point(x, y);
                prom2.isalarm = isalarm;
                this.Controls.Add(prom2);
                prom2.startview(path, cname, -1);
                if (isbeep) prom2.playerror();
            }
        }

        /// <summary>
        /// Swaps a UDP transport-stream panel and starts the replacement with the program number
        /// plus the network interface address and name. These are the same kinds of values
        /// timer1_Tick passes from the channelprog, channelifaceip and channelifacename arrays.
        /// </summary>
        public void reinitudp(string name, string path, string cname, int prog, int height = 0, int width = 0, int x = 0, int y = 0, int ledcount = 0, bool isbeep = false, string networkip = "", string networkname = "", int id = -1)
        {
            customcntrol.custompanel prom = (customcntrol.custompanel)this.Controls.Find(name, true)[0];
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(delegate
                {
                    this.Controls.Remove(prom);
                    prom.Dispose();
                    customcntrol.custompanel prom2 = new customcntrol.custompanel();
                    prom2.Name = name;
                    prom2.Size = new System.Drawing.Size(width, height);
                    prom2.audiometer.LEDCount = ledcount;
                    prom2.Location = new System.Drawing.Point(x, y);
                    prom2.isalarm = isalarm;
                    this.Controls.Add(prom2);
                    prom2.startview(path, cname, prog, networkip, networkname, id);
                    if (isbeep) prom2.playerror();

                }));
            }
            else
            {
                this.Controls.Remove(prom);
                prom.Dispose();
                customcntrol.custompanel prom2 = new customcntrol.custompanel();
                prom2.Name = name;
                prom2.Size = new System.Drawing.Size(width, height);
                prom2.audiometer.LEDCount = ledcount;
                prom2.Location = new System.Drawing.Point(x, y);
                prom2.isalarm = isalarm;
                this.Controls.Add(prom2);
                prom2.startview(path, cname, prog, networkip, networkname, -1);
                if (isbeep) prom2.playerror();
            }
        }

        /// <summary>
        /// Swaps an audio-only UDP panel. patt, which defaults to "black", fills the last startview
        /// argument, the slot that timer1_Tick fills from the parameter array.
        /// </summary>
        public void reinitaudioudp(string name, string path, string cname, int prog, int height = 0, int width = 0, int x = 0, int y = 0, int ledcount = 0, bool isbeep = false, string networkip = "", string networkname = "", int id = -1, string patt = "black")
        {
            customcntrol.custompanelaudio prom = (customcntrol.custompanelaudio)this.Controls.Find(name, true)[0];
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(delegate
                {
                    this.Controls.Remove(prom);
                    prom.Dispose();
                    customcntrol.custompanelaudio prom2 = new customcntrol.custompanelaudio();
                    prom2.Name = name;
                    prom2.Size = new System.Drawing.Size(width, height);
                    prom2.audiometer.LEDCount = ledcount;
                    prom2.Location = new System.Drawing.Point(x, y);
                    prom2.isalarm = isalarm;
                    this.Controls.Add(prom2);
                    prom2.startview(path, cname, prog, networkip, networkname, id, patt);
                    if (isbeep) prom2.playerror();

                }));
            }
            else
            {
                this.Controls.Remove(prom);
                prom.Dispose();
                customcntrol.custompanelaudio prom2 = new customcntrol.custompanelaudio();
                prom2.Name = name;
                prom2.Size = new System.Drawing.Size(width, height);
                prom2.audiometer.LEDCount = ledcount;
                prom2.Location = new System.Drawing.Point(x, y);
                prom2.isalarm = isalarm;
                this.Controls.Add(prom2);
                prom2.startview(path, cname, prog, networkip, networkname, id, patt);
                if (isbeep) prom2.playerror();
            }
        }

        /// <summary>
        /// Swaps a DeckLink panel. The fourth startview argument is the fixed string "auto", where
        /// timer1_Tick passes the cell's channelprog entry.
        /// </summary>
        public void reinitdecklink(string name, string path, string cname, int height = 0, int width = 0, int x = 0, int y = 0, int ledcount = 0, bool isbeep = false, int id = -1)
        {
            customcntrol.custompaneldecklink prom = (customcntrol.custompaneldecklink)this.Controls.Find(name, true)[0];
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(delegate
                {
                    this.Controls.Remove(prom);
                    prom.Dispose();
                    customcntrol.custompaneldecklink prom2 = new customcntrol.custompaneldecklink();
                    prom2.Name = name;
                    prom2.Size = new System.Drawing.Size(width, height);
                    prom2.audiometer.LEDCount = ledcount;
                    prom2.Location = new System.Drawing.Point(x, y);
                    prom2.isalarm = isalarm;
                    this.Controls.Add(prom2);
                    prom2.startview(path, cname, id, "auto");
                    if (isbeep) prom2.playerror();

                }));
            }
            else
            {
                this.Controls.Remove(prom);
                prom.Dispose();
                customcntrol.custompaneldecklink prom2 = new customcntrol.custompaneldecklink();
                prom2.Name = name;
                prom2.Size = new System.Drawing.Size(width, height);
                prom2.audiometer.LEDCount = ledcount;
                prom2.Location = new System.Drawing.Point(x, y);
                prom2.isalarm = isalarm;
                this.Controls.Add(prom2);
                prom2.startview(path, cname, id, "auto");
                if (isbeep) prom2.playerror();
            }
        }
        /// <summary>
        /// Opens a separate fullscreen form for one stream on the second entry of Screen.AllScreens
        /// and shows it without blocking. With only one screen attached, screens[1] throws
        /// IndexOutOfRangeException.
        /// </summary>
        public void showfulscreen(string address, string chname, int pro)
        {
            Screen[] screens = Screen.AllScreens;
            fullscreen tes = new fullscreen(address, chname, pro);
            setFormLocation(tes, screens[1]);
            tes.Show();

        }


        /// <summary>
        /// Uses the screen's full Bounds rather than its WorkingArea, so the form also covers any
        /// taskbar area on that screen. StartPosition is set to Manual before the caller's Show, so
        /// Windows Forms keeps these bounds instead of placing the form itself.
        /// </summary>
        private void setFormLocation(Form form, Screen screen)
        {
            Rectangle bounds = screen.Bounds;
            form.SetBounds(bounds.X, bounds.Y, bounds.Width, bounds.Height);
            form.StartPosition = FormStartPosition.Manual;
        }
        /// <summary>
        /// Creates one panel per layout cell and starts only clock, log and image panels directly.
        /// The stream panels are started later by the first timer1 tick.
        /// </summary>
        private void Form19_Load(object sender, EventArgs e)
        {
            int rows = layout.Rows;
            int cols = layout.Columns;

            // Layout nằm trên toàn màn hình
            int cellWidth = this.Width / cols;
            // Integer division gives the unit cell. With a form width of 1920 and 4 columns, each
            // unit is 480 pixels wide. A layout with zero rows or zero columns throws
            // DivideByZeroException.
            int cellHeight = this.Height / rows;
            int spacing = 3; // gap giữa các ô

            // cellIndex is the position in the channel arrays, while cellCfg supplies only
            // geometry. The arrays therefore follow the order of layout.Cells, not the row and
            // column numbers.
            int cellIndex = 0;

            foreach (var cellCfg in layout.Cells)
            {
                // Layout cells beyond the number of srctype entries are left without a panel.
                if (cellIndex >= srctype.Count())
                    break;

                // Example: with a unit width of 480, a cell at Column 1 spanning 2 columns gets x
                // = 483 and w = 954. That leaves a 3-pixel margin on each side, so neighbouring
                // panels are 6 pixels apart.
                int x = cellCfg.Column * cellWidth + spacing;
                int y = cellCfg.Row * cellHeight + spacing;
                int w = cellCfg.ColumnSpan * cellWidth - spacing * 2;
                int h = cellCfg.RowSpan * cellHeight - spacing * 2;



                // A cell with an empty path gets no panel. timer1_Tick applies the same test, so
                // it never looks up a name for such a cell.
                if (channelpath[cellIndex] != "")
                {
                    // "udp" and "Udp" also pick this branch because of the upper-casing.
                    // "AUDIO-UDP" does not match here, because the comparison is on the whole
                    // string.
                    if (srctype[cellIndex].ToUpper() == "UDP")
                    {
                        customcntrol.custompanel prom2 = new customcntrol.custompanel();
                        // The name is "vv" followed by the row and column digits; for example, Row
                        // 1 and Column 0 give "vv10". timer1_Tick and fullscreenwindow rebuild
                        // this name to find the panel again.
                        prom2.Name = "vv" + cellCfg.Row + cellCfg.Column;
                        prom2.Bounds = new Rectangle(x, y, w, h);
                        // Both branches set 20 LEDs, so any cell under 200 pixels tall gets 20.
                        // Taller cells keep whatever count the meter starts with.
                        if (h < 100)
                        {
                            prom2.audiometer.LEDCount = 20;
                        }
                        else if (h < 200)
                        {
                            prom2.audiometer.LEDCount = 20;
                        }
                        prom2.isalarm = isalarm;
                        this.Controls.Add(prom2);
                    }
                    else if (srctype[cellIndex].ToUpper() == "AUDIO-UDP")
                    {
                        customcntrol.custompanelaudio prom2 = new customcntrol.custompanelaudio();
                        prom2.Name = "vv" + cellCfg.Row + cellCfg.Column;
                        prom2.Bounds = new Rectangle(x, y, w, h);
                        if (h < 100)
                        {
                            prom2.audiometer.LEDCount = 20;
                        }
                        else if (h < 200)
                        {
                            prom2.audiometer.LEDCount = 20;
                        }
                        prom2.isalarm = isalarm;
                        this.Controls.Add(prom2);
                        // This panel, like the image panel in the fallback branch, is registered
                        // with ControlMoverOrResizernew; no other panel type is.
                        ControlMoverOrResizernew.Init(prom2);
                    }
                    else if (srctype[cellIndex].ToUpper() == "RTMP")
                    {
                        customcntrol.custompanelrtmp prom2 = new customcntrol.custompanelrtmp();
                        prom2.Name = "vv" + cellCfg.Row + cellCfg.Column;
                        prom2.Bounds = new Rectangle(x, y, w, h);
                        if (h < 100)
                        {
                            prom2.audiometer.LEDCount = 20;
                        }
                        else if (h < 200)
                        {
                            prom2.audiometer.LEDCount = 20;
                        }
                        prom2.isalarm = isalarm;
                        this.Controls.Add(prom2);
                    }
                    else if (srctype[cellIndex].ToUpper() == "RTSP")
                    {
                        customcntrol.custompanelrtsp prom2 = new customcntrol.custompanelrtsp();
                        prom2.Name = "vv" + cellCfg.Row + cellCfg.Column;
                        prom2.Bounds = new Rectangle(x, y, w, h);
                        // A single test with the same outcome as the two-step test used for the
                        // other types.
                        if (h < 200)
                        {
                            prom2.audiometer.LEDCount = 20;
                        }
                        prom2.isalarm = isalarm;
                        this.Controls.Add(prom2);
                    }
                    else if (srctype[cellIndex].ToUpper() == "HLS")
                    {
                        customcntrol.custompanelhls prom2 = new customcntrol.custompanelhls();
                        prom2.Name = "vv" + cellCfg.Row + cellCfg.Column;
                        prom2.Bounds = new Rectangle(x, y, w, h);
                        if (h < 100)
                        {
                            prom2.audiometer.LEDCount = 20;
                        }
                        else if (h < 200)
                        {
                            prom2.audiometer.LEDCount = 20;
                        }
                        prom2.isalarm = isalarm;
                        this.Controls.Add(prom2);
                    }
                    else if (srctype[cellIndex].ToUpper() == "SRT")
                    {
                        customcntrol.custompanelsrt prom2 = new customcntrol.custompanelsrt();
                        prom2.Name = "vv" + cellCfg.Row + cellCfg.Column;
                        prom2.Bounds = new Rectangle(x, y, w, h);
                        if (h < 100)
                        {
                            prom2.audiometer.LEDCount = 20;
                        }
                        else if (h < 200)
                        {
                            prom2.audiometer.LEDCount = 20;
                        }
                        prom2.isalarm = isalarm;
                        this.Controls.Add(prom2);
                    }
                    else if (srctype[cellIndex].ToUpper() == "DECKLINK")
                    {
                        customcntrol.custompaneldecklink prom2 = new customcntrol.custompaneldecklink();
                        prom2.Name = "vv" + cellCfg.Row + cellCfg.Column;
                        prom2.Bounds = new Rectangle(x, y, w, h);
                        if (h < 100)
                        {
                            prom2.audiometer.LEDCount = 20;
                        }
                        else if (h < 200)
                        {
                            prom2.audiometer.LEDCount = 20;
                        }
                        prom2.isalarm = isalarm;
                        this.Controls.Add(prom2);
                    }
                    else if (srctype[cellIndex].ToUpper() == "CLOCK")
                    {
                        customcntrol.custompanelclock prom2 = new customcntrol.custompanelclock();
                        prom2.Name = "vv" + cellCfg.Row + cellCfg.Column;
                        prom2.Bounds = new Rectangle(x, y, w, h);
                        this.Controls.Add(prom2);
                        // Clock panels start at once. Convert.ToInt32 throws FormatException if
                        // channelprog is not numeric text. timer1_Tick has no branch for this
                        // type.
                        prom2.startview(channelpath[cellIndex], channelname[cellIndex], Convert.ToInt32(channelprog[cellIndex]), "", "");
                    }
                    else if (srctype[cellIndex].ToUpper() == "LOG")
                    {
                        customcntrol.custompanellog prom2 = new customcntrol.custompanellog();
                        prom2.Name = "vv" + cellCfg.Row + cellCfg.Column;
                        prom2.Bounds = new Rectangle(x, y, w, h);
                        this.Controls.Add(prom2);
                        // Log panels also start at once, and get the cell's interface name as
                        // their last argument.
                        prom2.startview(channelpath[cellIndex], channelname[cellIndex], Convert.ToInt32(channelprog[cellIndex]), "", channelifacename[cellIndex]);

                    }
                    else
                    {
                        // Any unlisted source type becomes an image panel that starts immediately,
                        // with channelprog passed as text rather than converted to a number.
                        customcntrol.custompanelimage prom2 = new customcntrol.custompanelimage();
                        prom2.Name = "vv" + cellCfg.Row + cellCfg.Column;
                        prom2.Bounds = new Rectangle(x, y, w, h);
                        this.Controls.Add(prom2);
                        prom2.startview(channelpath[cellIndex], channelname[cellIndex], channelprog[cellIndex], "", "");
                        ControlMoverOrResizernew.Init(prom2);
                    }

                }


                // Advances for blank cells too, so the cells that follow stay aligned with their
                // array entries.
                cellIndex++;
            }
            // Enabled last, so the first tick, 3500 ms later by the Interval set in
            // InitializeComponent, runs only after every panel exists.
            timer1.Enabled = true;
        }

        /// <summary>
        /// Tells the owning Form1 to refresh its text once this form has closed.
        /// </summary>
        private void Form19_FormClosed(object sender, FormClosedEventArgs e)
        {
            owner.updatetext();
        }

        /// <summary>
        /// Starts the stream panels one timer interval after load, and runs only once because it
        /// disables the timer first. The loop repeats Form19_Load's pairing of layout cells with
        /// array entries, so each name lookup finds the panel Load made for that cell, and
        /// cellIndex is passed on to the panel as its index.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            timer1.Enabled = false;
            int cellIndex = 0;

            foreach (var cellCfg in layout.Cells)
            {
                if (cellIndex >= srctype.Count())
                    break;
                if (channelpath[cellIndex] != "")
                {
                    if (srctype[cellIndex].ToUpper() == "UDP")
                    {
                        // Find(...)[0] throws if Load made no panel of this name, and the cast
                        // throws if the panel is of another class. Both depend on srctype and
                        // layout not having changed since Load.
                        customcntrol.custompanel prom2 = (customcntrol.custompanel)this.Controls.Find("vv" + cellCfg.Row + cellCfg.Column, true)[0];
                        // UDP panels get the program number, the interface address and the
                        // interface name. Convert.ToInt32 throws FormatException on non-numeric
                        // program text.
                        prom2.startview(channelpath[cellIndex], channelname[cellIndex], Convert.ToInt32(channelprog[cellIndex]), channelifaceip[cellIndex], channelifacename[cellIndex], cellIndex);
                    }
                    else if (srctype[cellIndex].ToUpper() == "AUDIO-UDP")
                    {
                        customcntrol.custompanelaudio prom2 = (customcntrol.custompanelaudio)this.Controls.Find("vv" + cellCfg.Row + cellCfg.Column, true)[0];
                        // The audio panel takes the same values plus the cell's parameter entry,
                        // which the parameter array must therefore cover.
                        prom2.startview(channelpath[cellIndex], channelname[cellIndex], Convert.ToInt32(channelprog[cellIndex]), channelifaceip[cellIndex], channelifacename[cellIndex], cellIndex, parameter[cellIndex]);
                    }
                    else if (srctype[cellIndex].ToUpper() == "RTMP")
                    {
                        customcntrol.custompanelrtmp prom2 = (customcntrol.custompanelrtmp)this.Controls.Find("vv" + cellCfg.Row + cellCfg.Column, true)[0];
                        prom2.startview(channelpath[cellIndex], channelname[cellIndex], cellIndex);
                    }
                    else if (srctype[cellIndex].ToUpper() == "RTSP")
                    {
                        customcntrol.custompanelrtsp prom2 = (customcntrol.custompanelrtsp)this.Controls.Find("vv" + cellCfg.Row + cellCfg.Column, true)[0];
                        prom2.startview(channelpath[cellIndex], channelname[cellIndex], cellIndex);
                    }
                    else if (srctype[cellIndex].ToUpper() == "HLS")
                    {
                        customcntrol.custompanelhls prom2 = (customcntrol.custompanelhls)this.Controls.Find("vv" + cellCfg.Row + cellCfg.Column, true)[0];
                        prom2.startview(channelpath[cellIndex], channelname[cellIndex], cellIndex);
                    }
                    else if (srctype[cellIndex].ToUpper() == "SRT")
                    {
                        customcntrol.custompanelsrt prom2 = (customcntrol.custompanelsrt)this.Controls.Find("vv" + cellCfg.Row + cellCfg.Column, true)[0];
                        prom2.startview(channelpath[cellIndex], channelname[cellIndex], cellIndex);
                    }
                    else if (srctype[cellIndex].ToUpper() == "DECKLINK")
                    {
                        customcntrol.custompaneldecklink prom2 = (customcntrol.custompaneldecklink)this.Controls.Find("vv" + cellCfg.Row + cellCfg.Column, true)[0];
                        // DeckLink gets the cell's channelprog entry as text in its fourth
                        // argument.
                        prom2.startview(channelpath[cellIndex], channelname[cellIndex], cellIndex, channelprog[cellIndex]);
                    }
                    else
                    {

                    }
                }


                cellIndex++;
            }
        }

        /// <summary>
        /// Sends the panel for the 1-based cell number idx to fullscreen and asks every other panel
        /// to leave it. Cells are counted row by row over the row and col fields. For example, with
        /// col = 2, an idx of 3 selects count 2, which is i = 1, j = 0 and the name "vv10". srctype
        /// needs at least row times col entries or indexing it throws. An idx outside that range
        /// makes every panel exit fullscreen.
        /// </summary>
        public void fullscreenwindow(int idx)
        {
            int count = 0;
            for (int i = 0; i < row; i++)
            {
                for (int j = 0; j < col; j++)
                {
                    if (count == idx - 1)
                    {
                        if (srctype[count].ToUpper() == "UDP")
                        {
                            // The + operators run left to right on a string, so "vv" + 1 + 0 gives
                            // "vv10", not "vv1". Find(...)[0] throws if no control has that name,
                            // as happens for a cell whose path was empty.
                            customcntrol.custompanel prom2 = (customcntrol.custompanel)this.Controls.Find("vv" + i+j, true)[0];
                            if (prom2 != null) prom2.gotofullscreen();
                        }
                        else if (srctype[count].ToUpper() == "AUDIO-UDP")
                        {
                            customcntrol.custompanelaudio prom2 = (customcntrol.custompanelaudio)this.Controls.Find("vv" + i + j, true)[0];
                            if (prom2 != null) prom2.gotofullscreen();
                        }
                        else if (srctype[count].ToUpper() == "RTMP")
                        {
                            customcntrol.custompanelrtmp prom2 = (customcntrol.custompanelrtmp)this.Controls.Find("vv" + i + j, true)[0];
                            if (prom2 != null) prom2.gotofullscreen();
                        }
                        else if (srctype[count].ToUpper() == "RTSP")
                        {
                            customcntrol.custompanelrtsp prom2 = (customcntrol.custompanelrtsp)this.Controls.Find("vv" + i + j, true)[0];
                            if (prom2 != null) prom2.gotofullscreen();
                        }
                        else if (srctype[count].ToUpper() == "HLS")
                        {
                            customcntrol.custompanelhls prom2 = (customcntrol.custompanelhls)this.Controls.Find("vv" + i + j, true)[0];
                            if (prom2 != null) prom2.gotofullscreen();
                        }
                        else if (srctype[count].ToUpper() == "SRT")
                        {
                            customcntrol.custompanelsrt prom2 = (customcntrol.custompanelsrt)this.Controls.Find("vv" + i + j, true)[0];
                            if (prom2 != null) prom2.gotofullscreen();
                        }
                        else if (srctype[count].ToUpper() == "DECKLINK")
                        {
                            customcntrol.custompaneldecklink prom2 = (customcntrol.custompaneldecklink)this.Controls.Find("vv" + i + j, true)[0];
                            if (prom2 != null) prom2.gotofullscreen();
                        }
                        else if (srctype[count].ToUpper() == "LOG")
                        {
                            customcntrol.custompanellog prom2 = (customcntrol.custompanellog)this.Controls.Find("vv" + i + j, true)[0];
                            if (prom2 != null) prom2.gotofullscreen();
                        }
                    }
                    else
                    {
                        // Every cell other than the chosen one is told to leave fullscreen. Clock
                        // and image cells get neither call.
                        if (srctype[count].ToUpper() == "UDP")
                        {
                            customcntrol.custompanel prom2 = (customcntrol.custompanel)this.Controls.Find("vv" + i + j, true)[0];
                            if (prom2 != null) prom2.exitfullscreen();
                        }
                        else if (srctype[count].ToUpper() == "AUDIO-UDP")
                        {
                            customcntrol.custompanelaudio prom2 = (customcntrol.custompanelaudio)this.Controls.Find("vv" + i + j, true)[0];
                            if (prom2 != null) prom2.exitfullscreen();
                        }
                        else if (srctype[count].ToUpper() == "RTMP")
                        {
                            customcntrol.custompanelrtmp prom2 = (customcntrol.custompanelrtmp)this.Controls.Find("vv" + i + j, true)[0];
                            if (prom2 != null) prom2.exitfullscreen();
                        }
                        else if (srctype[count].ToUpper() == "RTSP")
                        {
                            customcntrol.custompanelrtsp prom2 = (customcntrol.custompanelrtsp)this.Controls.Find("vv" + i + j, true)[0];
                            if (prom2 != null) prom2.exitfullscreen();
                        }
                        else if (srctype[count].ToUpper() == "HLS")
                        {
                            customcntrol.custompanelhls prom2 = (customcntrol.custompanelhls)this.Controls.Find("vv" + i + j, true)[0];
                            if (prom2 != null) prom2.exitfullscreen();
                        }
                        else if (srctype[count].ToUpper() == "SRT")
                        {
                            customcntrol.custompanelsrt prom2 = (customcntrol.custompanelsrt)this.Controls.Find("vv" + i + j, true)[0];
                            if (prom2 != null) prom2.exitfullscreen();
                        }
                        else if (srctype[count].ToUpper() == "DECKLINK")
                        {
                            customcntrol.custompaneldecklink prom2 = (customcntrol.custompaneldecklink)this.Controls.Find("vv" + i + j, true)[0];
                            if (prom2 != null) prom2.exitfullscreen();
                        }
                        else if (srctype[count].ToUpper() == "LOG")
                        {
                            customcntrol.custompanellog prom2 = (customcntrol.custompanellog)this.Controls.Find("vv" + i + j, true)[0];
                            if (prom2 != null) prom2.exitfullscreen();
                        }
                    }
                    // count advances at every grid position, so it always equals i * col + j.
                    count++;
                }
            }

        }


        /// <summary>
        /// Takes every panel out of fullscreen, using the same row-by-row walk, the same "vv"
        /// naming and the same requirement that srctype covers row times col cells as
        /// fullscreenwindow.
        /// </summary>
        public void exitfullscreen()
        {
            int count = 0;
            for (int i = 0; i < row; i++)
            {
                for (int j = 0; j < col; j++)
                {

                    if (srctype[count].ToUpper() == "UDP")
                    {
                        customcntrol.custompanel prom2 = (customcntrol.custompanel)this.Controls.Find("vv" + i + j, true)[0];
                        if (prom2 != null) prom2.exitfullscreen();
                    }
                    else if (srctype[count].ToUpper() == "AUDIO-UDP")
                    {
                        customcntrol.custompanelaudio prom2 = (customcntrol.custompanelaudio)this.Controls.Find("vv" + i + j, true)[0];
                        if (prom2 != null) prom2.exitfullscreen();
                    }
                    else if (srctype[count].ToUpper() == "RTMP")
                    {
                        customcntrol.custompanelrtmp prom2 = (customcntrol.custompanelrtmp)this.Controls.Find("vv" + i + j, true)[0];
                        if (prom2 != null) prom2.exitfullscreen();
                    }
                    else if (srctype[count].ToUpper() == "RTSP")
                    {
                        customcntrol.custompanelrtsp prom2 = (customcntrol.custompanelrtsp)this.Controls.Find("vv" + i + j, true)[0];
                        if (prom2 != null) prom2.exitfullscreen();
                    }
                    else if (srctype[count].ToUpper() == "HLS")
                    {
                        customcntrol.custompanelhls prom2 = (customcntrol.custompanelhls)this.Controls.Find("vv" + i + j, true)[0];
                        if (prom2 != null) prom2.exitfullscreen();
                    }
                    else if (srctype[count].ToUpper() == "SRT")
                    {
                        customcntrol.custompanelsrt prom2 = (customcntrol.custompanelsrt)this.Controls.Find("vv" + i + j, true)[0];
                        if (prom2 != null) prom2.exitfullscreen();
                    }
                    else if (srctype[count].ToUpper() == "DECKLINK")
                    {
                        customcntrol.custompaneldecklink prom2 = (customcntrol.custompaneldecklink)this.Controls.Find("vv" + i + j, true)[0];
                        if (prom2 != null) prom2.exitfullscreen();
                    }
                    else if (srctype[count].ToUpper() == "LOG")
                    {
                        customcntrol.custompanellog prom2 = (customcntrol.custompanellog)this.Controls.Find("vv" + i + j, true)[0];
                        if (prom2 != null) prom2.exitfullscreen();
                    }
                    // count stays equal to i * col + j, so it indexes srctype for the cell whose
                    // name is being built.
                    count++;
                }
            }
        }
        /// <summary>
        /// Clears the owner's isclose flag as closing begins. Windows Forms raises this before
        /// Form19_FormClosed calls updatetext.
        /// </summary>
        private void Form19_FormClosing(object sender, FormClosingEventArgs e)
        {
            owner.isclose = false;
        }
    }



}
