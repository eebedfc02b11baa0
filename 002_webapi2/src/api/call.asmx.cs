using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Data.SQLite;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Security;
using System.Text;
using TcpTransferLib;
using System.Net.Sockets;
using System.Diagnostics;
using Newtonsoft.Json;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Threading;
using YoutubeDLSharp.Metadata;
using YoutubeDLSharp.Options;
using YoutubeDLSharp;
using System.Web.Script.Services;
using lic;

namespace webapi2.api
{
    /// <summary>
    /// Summary description for call
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.Web.Script.Services.ScriptService]
    public class call : System.Web.Services.WebService
    {
        /// <summary>
        /// Looks up an active user (status=1) by name with a parameterized query and checks only
        /// the first row returned. On a match it returns a serialized data object with status,
        /// message, display name and numeric ID. Otherwise it returns fixed JSON: "User not Exist!"
        /// when no active row exists, "Username or password incorrect!" when the password differs,
        /// and "Error On server!" for any exception.
        /// </summary>
        [WebMethod]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public string login(string uname, string password)
        {
            string appPath = Server.MapPath("~");
            // The database file transcoder.sqlite sits in the site root. There is no using block,
            // so every return path below closes the connection itself.
            SQLiteConnection myConnection = new SQLiteConnection("Data Source=" + appPath + "\\transcoder.sqlite;Version=3;");
            try
            {
                SQLiteDataReader sqlite_datareader;
                string cs = "select * from  user_login where  user_name=@uname and status=1";

                SQLiteCommand cmd = new SQLiteCommand(cs, myConnection);
                // A null name is bound as an empty string so the parameter always has a value. An
                // empty name then matches only a row whose user_name is empty.
                cmd.Parameters.AddWithValue("@uname", uname ?? "");
                myConnection.Open();
                sqlite_datareader = cmd.ExecuteReader();
                // HasRows separates the "User not Exist!" reply from a password mismatch, which is
                // reported by the Read branch below.
                if (sqlite_datareader.HasRows == true)
                {
                    if (sqlite_datareader.Read())
                    {
                        string username_chk = sqlite_datareader["user_name"].ToString();
                        string password_chk = sqlite_datareader["password"].ToString();
                        switch (password_chk)
                        {
                            // The when guard makes this case match only when the supplied password
                            // equals the stored column text exactly, which is an ordinal,
                            // case-sensitive string comparison. Every other value, including null,
                            // falls to default.
                            case var someVal when password
                                         == password_chk:
                                data myoutput = new data();
                                myoutput.status = true;
                                myoutput.message = "Login Successfully.";
                                myoutput.username = sqlite_datareader["name"].ToString();
                                // The ID column goes through Convert.ToInt32. A value that isn't
                                // numeric throws, and the catch returns "Error On server!".
                                myoutput.id = Convert.ToInt32(sqlite_datareader["ID"]);
                                // The reader and connection are closed before serializing because
                                // the return ends the method and nothing else would release them.
                                sqlite_datareader.Close();
                                myConnection.Close();
                                return new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(myoutput);

                            default:
                                sqlite_datareader.Close();
                                myConnection.Close();
                                return "{\"status\":false,\"message\":\"Username or password incorrect!\"}";
                        }
                    }
                    else
                    {
                        sqlite_datareader.Close();
                        myConnection.Close();
                        return "{\"status\":false,\"message\":\"Username or password incorrect!\"}";
                    }
                }
                else
                {
                    sqlite_datareader.Close();
                    myConnection.Close();
                    return "{\"status\":false,\"message\":\"User not Exist!\"}";
                }
            }
            catch (Exception)
            {
                myConnection.Close();
                return "{\"status\":false,\"message\":\"Error On server!\"}";
            }
        }
        /// <summary>
        /// Changes a password only if a row has both the given ID and the old password. Unlike
        /// login, the status in the reply is the quoted string "true" or "false", not a JSON
        /// boolean. Any exception, such as a missing form field, returns the error JSON.
        /// </summary>
        [WebMethod]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public string changepassword(NameValue[] formVars)
        {
            string appPath = Server.MapPath("~");
            SQLiteConnection myConnection = new SQLiteConnection("Data Source=" + appPath + "\\transcoder.sqlite;Version=3;");
            try
            {
                SQLiteDataReader sqlite_datareader;
                string cs = "select * from  user_login where  ID=@id and password=@oldpassword";
                SQLiteCommand cmd = new SQLiteCommand(cs, myConnection);
                cmd.Parameters.AddWithValue("@id", formVars.Form("id").ToString());
                cmd.Parameters.AddWithValue("@oldpassword", formVars.Form("oldpassword").ToString());
                myConnection.Open();
                sqlite_datareader = cmd.ExecuteReader();
                // Any matching row counts as proof of the old password. The reader must be closed
                // before the same connection can run the UPDATE.
                if (sqlite_datareader.HasRows == true)
                {
                    sqlite_datareader.Close();
                    cs = "update user_login set password=@password where  ID=@id";
                    cmd = new SQLiteCommand(cs, myConnection);
                    cmd.Parameters.AddWithValue("@password", formVars.Form("password").ToString());
                    cmd.Parameters.AddWithValue("@id", formVars.Form("id").ToString());
                    // The UPDATE runs when ExecuteReader is called. The success reply does not
                    // depend on a row count, but this branch is only reached after a row with that
                    // ID was found.
                    sqlite_datareader = cmd.ExecuteReader();
                    myConnection.Close();
                    return "{\"status\":\"true\",\"message\":\"Password Change successfully\"}";
                }
                else
                {
                    myConnection.Close();
                    return "{\"status\":\"false\",\"message\":\"Old password not matched\"}";

                }

            }
            catch (Exception)
            {
                myConnection.Close();
                return "{\"status\":\"false\",\"message\":\"Error On server!\"}";
            }
        }
        /// <summary>
        /// Returns a JSON array with one status object per licensed stream slot, numbered from 1 up
        /// to the count from lic_Stream. It returns an empty string, not an array, when getLic
        /// rejects mv.lic for "MULTIVIEW".
        /// </summary>
        [WebMethod]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public string getstream()
        {

            string fpath = Server.MapPath("~/App_Data");
            string basePath = Server.MapPath("~");
            // parent is the folder above the site root and ends with a separator. For example, a
            // root of C:\app\web becomes C:\app\web\..\, which normalizes to C:\app\. Every file
            // path in this class is built by appending to it.
            string parent = Path.GetFullPath(Path.Combine(basePath, @"..\"));
            string chstr = "";
            if (licence.getLic(parent + @"config\mv.lic", "MULTIVIEW"))
            {
                // The licensed count is the loop bound. A count of zero or less skips the loop and
                // yields "[]".
                int for_max = licence.lic_Stream(parent + @"config\mv.lic");
                for (int i = 1; i <= for_max; i++)
                {
                    // The file text is inserted as it stands, so each N.json must hold exactly one
                    // JSON object or the array stops being valid JSON.
                    if (File.Exists(fpath + "\\" + i + ".json"))
                    {
                        if (chstr != "")
                        {
                            chstr = chstr + "," + File.ReadAllText(fpath + "\\" + i + ".json");
                        }
                        else
                        {
                            chstr += File.ReadAllText(fpath + "\\" + i + ".json");
                        }
                    }
                    else
                    {
                        // A placeholder with only ID filled keeps a slot for every number. A comma
                        // goes before every item except the first. With for_max 2 and only 2.json
                        // present, the result is [placeholder for 1, contents of 2.json].
                        if (chstr != "")
                        {
                            chstr = chstr + ",{\"ID\":\"" + i + "\",\"type\":\"\",\"source\":\"\",\"chname\":\"\",\"black_status\":\"\",\"freeze_status\":\"\",\"audio_status\":\"\",\"io_status\":\"\",\"last_update\":\"\"}";
                        }
                        else
                        {
                            chstr = chstr + "{\"ID\":\"" + i + "\",\"type\":\"\",\"source\":\"\",\"chname\":\"\",\"black_status\":\"\",\"freeze_status\":\"\",\"audio_status\":\"\",\"io_status\":\"\",\"last_update\":\"\"}";
                        }
                    }
                }
            }
            else
            {
                return "";
            }
            chstr = "[" + chstr + "]";
            return chstr;
        }
        /// <summary>
        /// The id argument is ignored. It reads the alarm log for the server's current date, named
        /// dd-MM-yyyy_alarmlog.txt in the Log folder beside config. It returns the raw text, or the
        /// message "Log File not Exist", not JSON.
        /// </summary>
        [WebMethod]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public string getlog(string id)
        {
            string logdata = "";
            string basePath = Server.MapPath("~");
            string parent = Path.GetFullPath(Path.Combine(basePath, @"..\"));
            if (File.Exists(parent + @"Log\" + DateTime.Now.ToString("dd-MM-yyyy") + "_alarmlog.txt"))
                logdata = File.ReadAllText(parent + @"Log\" + DateTime.Now.ToString("dd-MM-yyyy") + "_alarmlog.txt");
            else
                logdata = "Log File not Exist";

            return logdata;
        }
        /// <summary>
        /// Returns the raw XML text of one channel's config file, or an empty string when the file
        /// is missing. An id of "1" reads config\0.xml. A non-numeric id throws from
        /// Convert.ToInt32, and there is no catch here.
        /// </summary>
        [WebMethod]
        public string getconfig(string id)
        {
            string xmldata = "";
            string basePath = Server.MapPath("~");
            string parent = Path.GetFullPath(Path.Combine(basePath, @"..\"));
            string path = parent + @"config\" + (Convert.ToInt32(id) - 1).ToString() + ".xml";
            if (File.Exists(path))
            {
                xmldata = File.ReadAllText(path);
            }
            return xmldata;
        }
        [WebMethod]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public string getinteface()
        {
            // Reuses getnetwork, so the list holds only Ethernet and Wi-Fi interfaces, each with
            // its first IPv4 address.
            List<networksi> item = getnetwork();
            return new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(item);
        }
        /// <summary>
        /// Builds one JSON object by concatenation with three keys. setting holds config.xml
        /// converted from XML. networks holds the interface list. window holds the allowed window
        /// counts.
        /// </summary>
        [WebMethod]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public string getsetting()
        {
            string sret = "{";
            string json = "";
            string basePath = Server.MapPath("~");
            string parent = Path.GetFullPath(Path.Combine(basePath, @"..\"));
            string path = parent + @"config\config.xml";

            if (File.Exists(path))
            {
                XmlDocument xes = new XmlDocument();
                xes.Load(path);
                // The password is blanked only in the in-memory document, so the file keeps its
                // value. The node /configs/config/mail_password must exist; otherwise this throws,
                // and with no catch the error reaches the caller.
                xes.SelectSingleNode("/configs/config/mail_password").InnerText = "";
                // SerializeXmlNode converts the whole document, so the root element name becomes
                // the top key. The setting value takes the form {"configs":{"config":{...}}}, and
                // element text arrives as JSON strings.
                json = JsonConvert.SerializeXmlNode(xes);
            }
            sret = sret + "\"setting\":" + json;
            List<networksi> item = getnetwork();
            json = new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(item);
            sret = sret + ",\"networks\":" + json;
            // Fixed candidate window counts are trimmed to the licensed stream count. With maxst
            // 16 the list becomes [4,6,8,9,12,16]. With maxst 3 it becomes [].
            List<int> wdw = new List<int> { 4, 6, 8, 9, 12, 16, 20, 25, 30, 36, 42, 48, 49, 56, 60, 64 };
            int maxst = licence.lic_Stream(parent + @"config\mv.lic");
            wdw.RemoveAll(s => s > maxst);
            json = new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(wdw);
            sret = sret + ",\"window\":" + json;

            sret = sret + "}";
            return sret;
        }
        /// <summary>
        /// Removes both files for a channel: config\(id-1).xml and App_Data\id.json. Either one may
        /// already be missing. No reload command is sent. A non-numeric id is caught and reported
        /// with the message text "Failed to stop".
        /// </summary>
        [WebMethod]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public string deleteconfig(string id)
        {
            string resst = "";
            try
            {
                string basePath = Server.MapPath("~");
                string parent = Path.GetFullPath(Path.Combine(basePath, @"..\"));
                string path = parent + @"config\" + (Convert.ToInt32(id) - 1).ToString() + ".xml";
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                if (File.Exists(Server.MapPath("~/App_Data") + "\\" + id + ".json"))
                {
                    File.Delete(Server.MapPath("~/App_Data") + "\\" + id + ".json");
                }
                resst = "{\"status\":true,\"message\":\"Command execute successfully\"}";
            }
            catch (Exception)
            {
                resst = "{\"status\":false,\"message\":\"Failed to stop\"}";
            }
            return resst;
        }
        [WebMethod]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public string sendcommamnd(string id, string comm)
        {
            string resst = "";
            TcpTransfer tcp = null;
            try
            {
                tcp = new TcpTransfer();
                tcp.bufferChunk = 4096;
                tcp.connectionTimeout = 15000;
                tcp.receiveTimeout = 15000;
                tcp.sendTimeout = 15000;
                tcp.pingOnReceiveTimeout = true;

                bool con = tcp.Connect("127.0.0.1", 5557);
                if (con)
                {

                    // The command is lowercased. id is inserted unquoted as a JSON number, so it
                    // must be numeric text for the message to stay valid JSON, e.g. comm "Reload"
                    // and id "3" send {"command":"reload", "id": 3}.
                    tcp.Send("{\"command\":\"" + comm.ToLower() + "\", \"id\": " + id + "}", tcp.masterClient);
                    resst = "{\"status\":true,\"message\":\"Command execute successfully\"}";
                }
                else
                {
                    resst = "{\"status\":false,\"message\":\"Application is not running\"}";
                }

                // Stop runs on both the connected and refused paths so the client is released. The
                // catch also stops it if it was created.
                tcp.Stop();
            }
            catch (Exception)
            {
                if (tcp != null) tcp.Stop();
                resst = "{\"status\":false,\"message\":\"Failed to stop\"}";
            }
            return resst;
        }
        /// <summary>
        /// Does the same send as sendcommamnd but returns a bool for the other methods here, which
        /// use it after saving files to tell the running application to reload. The result is
        /// whatever Connect returned, or false if construction or Connect threw.
        /// </summary>
        public bool sendcommamndfromcode(string id, string comm)
        {

            bool resst = false;
            TcpTransfer tcp = null;
            try
            {
                tcp = new TcpTransfer();
                tcp.bufferChunk = 4096;
                tcp.connectionTimeout = 15000;
                tcp.receiveTimeout = 15000;
                tcp.sendTimeout = 15000;
                tcp.pingOnReceiveTimeout = true;

                resst = tcp.Connect("127.0.0.1", 5557);
                // Send happens only when connected. The same JSON shape as sendcommamnd is used,
                // so id must again be numeric text.
                if (resst) tcp.Send("{\"command\":\"" + comm.ToLower() + "\", \"id\": " + id + "}", tcp.masterClient);

                tcp.Stop();
                return resst;
            }
            catch (Exception)
            {
                if (tcp != null) tcp.Stop();
                // If Connect succeeded and Send or Stop threw afterward, resst is still true here,
                // so the caller sees success.
                return resst;
            }
        }
        /// <summary>
        /// Saves one channel's source profile as XML, then asks the application to reload that
        /// channel. ddl_srctype chooses how the programs fields are filled. UDP takes them from the
        /// JSON in ddl_service. RTMP, HLS and SRT take only a name. CLOCK and any other type, which
        /// is stored as IMAGE, reuse program_id, video_id and audio_id to carry display settings.
        /// </summary>
        [WebMethod]
        public string SendRegistration(NameValue[] formVars)
        {
            try
            {
                programs pg;
                if (formVars.Form("ddl_srctype").ToString() == "UDP")
                {
                    // A null result from DeserializeObject stops the save early with "UDP Service
                    // not Selected", before any file is written.
                    pg = JsonConvert.DeserializeObject<programs>(formVars.Form("ddl_service").ToString());

                    if (pg == null)
                    {
                        return "{\"status\":false,\"message\":\"UDP Service not Selected\"}";
                    }
                }
                else if (formVars.Form("ddl_srctype").ToString() == "RTMP")
                {
                    pg = new programs();
                    pg.program_name = formVars.Form("chname").ToString();
                    pg.program_id = "0";
                    pg.video_id = "0";
                    pg.audio_id = "0";
                }
                else if (formVars.Form("ddl_srctype").ToString() == "HLS")
                {
                    pg = new programs();
                    pg.program_name = formVars.Form("chname").ToString();
                    pg.program_id = "0";
                    pg.video_id = "0";
                    pg.audio_id = "0";
                }
                else if (formVars.Form("ddl_srctype").ToString() == "SRT")
                {
                    pg = new programs();
                    pg.program_name = formVars.Form("chname").ToString();
                    pg.program_id = "0";
                    pg.video_id = "0";
                    pg.audio_id = "0";
                }
                else if (formVars.Form("ddl_srctype").ToString() == "CLOCK")
                {
                    pg = new programs();
                    pg.program_name = "CLOCK";
                    // For CLOCK, the id fields are repurposed: program_id holds the font size,
                    // video_id the font colour and audio_id the background colour. They land in
                    // prog_id, video_id and audio_id in the XML.
                    pg.program_id = formVars.Form("ddl_fontsize").ToString();
                    pg.video_id = formVars.Form("fontcolor").ToString();
                    pg.audio_id = formVars.Form("bgcolor").ToString();
                }
                else
                {
                    pg = new programs();
                    pg.program_name = "IMAGE";
                    // Any unrecognised source type is stored as IMAGE, with scale mode, background
                    // colour and image path in the three id fields.
                    pg.program_id = formVars.Form("ddl_scalemode").ToString();
                    pg.video_id = formVars.Form("imagebgcolor").ToString();
                    pg.audio_id = formVars.Form("imgpath").ToString();
                }
                networksi nw;
                // An empty interface field gives a blank interface, so ifacename and ifaceip are
                // written empty. Otherwise the field must be JSON that maps onto networksi.
                if (formVars.Form("ddl_networkinterface").ToString() != "")
                {
                    nw = JsonConvert.DeserializeObject<networksi>(formVars.Form("ddl_networkinterface").ToString());
                }
                else
                {
                    nw = new networksi();
                    nw.display = "";
                    nw.ip = "";
                    nw.name = "";
                }

                // Placeholder {7} is the "\n\r" separator placed between elements. Every value
                // passes through SecurityElement.Escape, so &, <, >, " and ' become entities and
                // cannot break the markup. ID stores the 1-based channelid.
                string str = string.Format("<xml>{7}<profile>{7} <src_type>{0}</src_type>{7}<source>{1}</source>{7}<name>{2}</name>{7}<video_id>{3}</video_id>{7}<audio_id>{4}</audio_id>{7}<prog_id>{5}</prog_id>{7}<prog_name>{6}</prog_name>{7}<ID>{8}</ID>{7}<ifacename>{9}</ifacename>{7}<ifaceip>{10}</ifaceip>{7}</profile>{7}</xml>", SecurityElement.Escape(formVars.Form("ddl_srctype").ToString()), SecurityElement.Escape(formVars.Form("source").ToString()), SecurityElement.Escape(formVars.Form("chname").ToString()), SecurityElement.Escape(pg.video_id), SecurityElement.Escape(pg.audio_id), SecurityElement.Escape(pg.program_id), SecurityElement.Escape(pg.program_name), "\n\r", SecurityElement.Escape(formVars.Form("channelid").ToString()), SecurityElement.Escape(nw.name), SecurityElement.Escape(nw.ip));
                string basePath = Server.MapPath("~");
                string parent = Path.GetFullPath(Path.Combine(basePath, @"..\"));
                // The file name is channelid minus one, matching getconfig and deleteconfig.
                // channelid "3" writes config\2.xml and overwrites any earlier profile.
                string path = parent + @"config\" + (Convert.ToInt32(formVars.Form("channelid")) - 1).ToString() + ".xml";
                File.WriteAllText(path, str);

                // When the application can't be reached, changesetting updates
                // App_Data\channelid.json directly so getstream still shows the new type, source
                // and name. The reply says saved either way.
                bool done=  sendcommamndfromcode(formVars.Form("channelid"), "reload");
                if(!done)
                {
                    changesetting(formVars.Form("channelid"), formVars.Form("ddl_srctype"), formVars.Form("source"),formVars.Form("chname"));
                }

                return "{\"status\":true,\"message\":\"Configuration saved\"}";
            }
            catch (Exception)
            {
                return "{\"status\":false,\"message\":\"Error Occured\"}";
            }
        }

        /// <summary>
        /// Takes the first uploaded file, parses it as XML, and saves it as config\reload.xml. It
        /// then sends "resetconfig" with id 1. Parsing first means a malformed upload fails before
        /// reload.xml is touched. The reply reports success whether or not the application was
        /// reachable.
        /// </summary>
        [WebMethod]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public string resetconfig()
        {
            try
            {
                if (HttpContext.Current.Request.Files.Count > 0)
                {
                    try
                    {
                        var file = HttpContext.Current.Request.Files[0];
                        XmlDocument doc = new XmlDocument();
                        // With a null resolver, Load resolves no external DTDs or entities
                        // referenced by the uploaded document.
                        doc.XmlResolver = null;
                        doc.Load(file.InputStream);

                        string basePath = HttpContext.Current.Server.MapPath("~");
                        string parent = Path.GetFullPath(Path.Combine(basePath, @"..\"));
                        string path = parent + @"config\reload.xml";
                        // Save writes the parsed document, so the file on disk is a re-serialized
                        // copy, not the exact uploaded bytes.
                        doc.Save(path);
                        bool done=  sendcommamndfromcode("1", "resetconfig");

                        return "{\"status\":true,\"message\":\"Config Changed Successfully\"}";
                    }
                    catch (Exception)
                    {
                        return "{\"status\":false,\"message\":\"Error Occured\"}";
                    }
                }
                else
                {
                    return "{\"status\":false,\"message\":\"No File uploaded.\"}";
                }
            }
            catch (Exception)
            {
                return "{\"status\":false,\"message\":\"Error Occured\"}";
            }
        }

        /// <summary>
        /// Writes the posted bytes to config\reload.xml exactly as received, with no XML check,
        /// then sends "resetconfig" with id 1. A null array throws inside the inner try and returns
        /// the error JSON.
        /// </summary>
        [WebMethod]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public string resetconfigbyte(byte[] f, string fileName)
        {
            
            try
            {
                    try
                {
                    string basePath = HttpContext.Current.Server.MapPath("~");
                    string parent = Path.GetFullPath(Path.Combine(basePath, @"..\"));
                    string path = parent + @"config\reload.xml";
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }
                    MemoryStream ms = new MemoryStream(f);
                    FileStream fs = new FileStream(path, FileMode.Create);
                    ms.WriteTo(fs);
                    ms.Close();
                    // The file stream is closed before the command is sent, so the data is flushed
                    // and the file released when the application reads it.
                    fs.Close();
                    fs.Dispose();
                    bool done = sendcommamndfromcode("1", "resetconfig");
                    return "{\"status\":true,\"message\":\"Config Changed Successfully\"}";
                    }
                    catch (Exception e)
                    {
                        return "{\"status\":false,\"message\":\"Error Occured\"}";
                    }
            }
            catch (Exception)
            {
                return "{\"status\":false,\"message\":\"Error Occured\"}";
            }
        }
        /// <summary>
        /// Works like resetconfig but saves the upload exactly as received, without parsing. Any
        /// content is accepted as reload.xml before the "resetconfig" command is sent.
        /// </summary>
        [WebMethod]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public string resetconfigform()
        {
            try
            {
                if (HttpContext.Current.Request.Files.Count > 0)
                {
                    try
                    {
                        var file = HttpContext.Current.Request.Files[0];
                        string basePath = HttpContext.Current.Server.MapPath("~");
                        string parent = Path.GetFullPath(Path.Combine(basePath, @"..\"));
                        string path = parent + @"config\reload.xml";
                        file.SaveAs(path);
                        bool done = sendcommamndfromcode("1", "resetconfig");
                        return "{\"status\":true,\"message\":\"Config Changed Successfully\"}";
                    }
                    catch (Exception)
                    {
                        return "{\"status\":false,\"message\":\"Error Occured\"}";
                    }
                }
                else
                {
                    return "{\"status\":false,\"message\":\"No File uploaded.\"}";
                }
            }
            catch (Exception)
            {
                return "{\"status\":false,\"message\":\"Error Occured\"}";
            }
        }

        /// <summary>
        /// Starts the executable in the parent folder with its working directory set to that
        /// folder, so paths relative to it resolve there. Nothing checks for an instance already
        /// running, so each call can start another process.
        /// </summary>
        [WebMethod]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public string startapp()
        {
            try
            {
                string basePath = HttpContext.Current.Server.MapPath("~");
                string parent = Path.GetFullPath(Path.Combine(basePath, @"..\"));
                ProcessStartInfo startInfo = new ProcessStartInfo();
                // parent already ends with a separator, so the path holds a doubled backslash.
                // Windows path handling and GetDirectoryName still resolve it to the parent
                // folder.
                startInfo.FileName = parent + @"\MV Multiviewr.exe";
                startInfo.WorkingDirectory = Path.GetDirectoryName(startInfo.FileName);
                Process.Start(startInfo);
                return "{\"status\":true,\"message\":\"Application Started\"}";
            }
            catch (Exception e)
            {

                return "{\"status\":false,\"message\":\"Error Occured\"}";
            }
        }
        /// <summary>
        /// Sends "fullscreen" for the given id and replies "Done" even when the application can't
        /// be reached, since the bool from sendcommamndfromcode is not checked.
        /// </summary>
        [WebMethod]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public string gotofullscreen(string id)
        {
            try
            {

                bool done = sendcommamndfromcode(id, "fullscreen");
                return "{\"status\":true,\"message\":\"Done\"}";
                
            }
            catch (Exception e)
            {
                return "{\"status\":false,\"message\":\"Error Occured\"}";
            }
        }
        /// <summary>
        /// Saves display options to config.xml and sends "reloadsetting" with id 0. A missing
        /// config.xml still returns status true with the message "Config File Not Exist". A missing
        /// configs/config element throws inside the try and gives the save-error reply.
        /// </summary>
        [WebMethod]
        public string windowsetting(NameValue[] formVars)
        {
            try
            {
                string basePath = Server.MapPath("~");
                string parent = Path.GetFullPath(Path.Combine(basePath, @"..\"));
                string path = parent + @"config\config.xml";
                if (File.Exists(path))
                {
                    networksi nw;
                    if (formVars.Form("ddl_networkinterface").ToString() != "")
                    {
                        nw = JsonConvert.DeserializeObject<networksi>(formVars.Form("ddl_networkinterface").ToString());
                    }
                    else
                    {
                        nw = new networksi();
                        nw.display = "";
                        nw.ip = "";
                        nw.name = "";
                    }
                    // SetElementValue adds an element that is missing. If a value passed is null,
                    // it removes that element instead, so any form field that yields null drops
                    // its setting from the file.
                    XDocument doc = XDocument.Load(path);
                    doc.Element("configs").Element("config").SetElementValue("nowindow", formVars.Form("ddl_windows") );
                    // nip is the interface IPv4 address. Scanip later reads it and uses it in
                    // place of its own interf argument.
                    doc.Element("configs").Element("config").SetElementValue("nip", nw.ip);
                    doc.Element("configs").Element("config").SetElementValue("nname", nw.name);
                    doc.Element("configs").Element("config").SetElementValue("alarm_snd", formVars.Form("alarmsound"));
                    doc.Element("configs").Element("config").SetElementValue("istranscode",  formVars.Form("chk_transcoding"));
                    doc.Element("configs").Element("config").SetElementValue("ispreview",  formVars.Form("chk_preview"));
                    doc.Element("configs").Element("config").SetElementValue("isalarm",  formVars.Form("chk_alarm"));
                   doc.Save(path);
                    bool done=   sendcommamndfromcode("0", "reloadsetting");
                    if (!done)
                    {
                        return "{\"status\":true,\"message\":\"Config save successfully. But App is not Running\"}";
                    }
                    else
                    {
                        return "{\"status\":true,\"message\":\"Config save successfully\"}";
                    }
                }
                else
                {
                    return "{\"status\":true,\"message\":\"Config File Not Exist\"}";
                }
            }
            catch (Exception)
            {
                return "{\"status\":false,\"message\":\"Error on saving config\"}";
            }
        }

        /// <summary>
        /// Changes only nowindow, writes the integer as text, then sends "reloadsetting" with id 0.
        /// The replies and edge cases match windowsetting.
        /// </summary>
        [WebMethod]
        public string setwindow(int noofwindow)
        {
            try
            {
                string basePath = Server.MapPath("~");
                string parent = Path.GetFullPath(Path.Combine(basePath, @"..\"));
                string path = parent + @"config\config.xml";
                if (File.Exists(path))
                {
                    XDocument doc = XDocument.Load(path);
                    doc.Element("configs").Element("config").SetElementValue("nowindow", noofwindow);
                    doc.Save(path);
                    bool done=  sendcommamndfromcode("0", "reloadsetting");
                    if (!done)
                    {

                        return "{\"status\":true,\"message\":\"Config save successfully. But App is not Running\"}";
                    }
                    else
                    {
                        return "{\"status\":true,\"message\":\"Config save successfully\"}";
                    }
                }
                else
                {
                    return "{\"status\":true,\"message\":\"Config File Not Exist\"}";
                }
            }
            catch (Exception)
            {
                return "{\"status\":false,\"message\":\"Error on saving config\"}";
            }
        }
        /// <summary>
        /// Saves the output stream settings (enable flag, type, URL, frame size, bitrate, codec) to
        /// config.xml, then sends "reloadsetting" with id 0. Replies are the same as windowsetting.
        /// </summary>
        [WebMethod]
        public string outputsetting(NameValue[] formVars)
        {
            try
            {
                string basePath = Server.MapPath("~");
                string parent = Path.GetFullPath(Path.Combine(basePath, @"..\"));
                string path = parent + @"config\config.xml";
                if (File.Exists(path))
                {
                    XDocument doc = XDocument.Load(path);

                    doc.Element("configs").Element("config").SetElementValue("isudp", formVars.Form("chk_isoutput"));
                    doc.Element("configs").Element("config").SetElementValue("output_type", formVars.Form("ddl_outputtype"));
                    doc.Element("configs").Element("config").SetElementValue("udppath", formVars.Form("outputurl"));
                    doc.Element("configs").Element("config").SetElementValue("udp_size", formVars.Form("ddl_framesize"));
                    doc.Element("configs").Element("config").SetElementValue("bitrate", formVars.Form("ddl_bitrate"));
                    doc.Element("configs").Element("config").SetElementValue("codec", formVars.Form("ddl_codec"));
                    doc.Save(path);


                    bool done=  sendcommamndfromcode("0", "reloadsetting");
                    if (!done)
                    {
                        return "{\"status\":true,\"message\":\"Config save successfully. But App is not Running\"}";
                    }
                    else
                    {
                        return "{\"status\":true,\"message\":\"Config save successfully\"}";
                    }
                }
                else
                {
                    return "{\"status\":true,\"message\":\"Config File Not Exist\"}";
                }
            }
            catch (Exception)
            {
                return "{\"status\":false,\"message\":\"Error on saving config\"}";
            }
        }
        /// <summary>
        /// Saves the enable flags and ports for RTSP, RTMP, HLS and WebRTC, plus the HLS remux
        /// flag. It then sends "reloadserver" with id 0, so the application can restart its servers
        /// rather than reload general settings.
        /// </summary>
        [WebMethod]
        public string serversetting(NameValue[] formVars)
        {
            try
            {
                string basePath = Server.MapPath("~");
                string parent = Path.GetFullPath(Path.Combine(basePath, @"..\"));
                string path = parent + @"config\config.xml";
                if (File.Exists(path))
                {
                    XDocument doc = XDocument.Load(path);
                    doc.Element("configs").Element("config").SetElementValue("isserver", formVars.Form("chk_isserver"));
                    doc.Element("configs").Element("config").SetElementValue("isrtsp", formVars.Form("chk_rtspport"));
                    doc.Element("configs").Element("config").SetElementValue("rtsp_port", formVars.Form("txt_rtspport"));
                    doc.Element("configs").Element("config").SetElementValue("isrtmp", formVars.Form("chk_rtmpport"));
                    doc.Element("configs").Element("config").SetElementValue("rtmp_port", formVars.Form("txt_rtmpport"));
                    doc.Element("configs").Element("config").SetElementValue("ishls", formVars.Form("chk_httpport"));
                    doc.Element("configs").Element("config").SetElementValue("hls_port", formVars.Form("txt_httpport"));
                    doc.Element("configs").Element("config").SetElementValue("iswebrtc", formVars.Form("chk_webrtcport"));
                    doc.Element("configs").Element("config").SetElementValue("webrtc_port", formVars.Form("txt_webrtcport"));
                    doc.Element("configs").Element("config").SetElementValue("ishlsremux", formVars.Form("chk_hlsremux"));
                    
                    doc.Save(path);
                    bool done = sendcommamndfromcode("0", "reloadserver");
                    if (!done)
                    {
                        return "{\"status\":true,\"message\":\"Config save successfully. But App is not Running\"}";
                    }
                    else
                    {
                        return "{\"status\":true,\"message\":\"Config save successfully\"}";
                    }
                }
                else
                {
                    return "{\"status\":true,\"message\":\"Config File Not Exist\"}";
                }
            }
            catch (Exception)
            {
                return "{\"status\":false,\"message\":\"Error on saving config\"}";
            }
        }
        /// <summary>
        /// Saves the mail settings and sends "reloadmail" with id 0. Replies are the same as the
        /// other setting savers.
        /// </summary>
        [WebMethod]
        public string mailsetting(NameValue[] formVars)
        {
            try
            {
                string basePath = Server.MapPath("~");
                string parent = Path.GetFullPath(Path.Combine(basePath, @"..\"));
                string path = parent + @"config\config.xml";
                if (File.Exists(path))
                {
                    XDocument doc = XDocument.Load(path);
                    doc.Element("configs").Element("config").SetElementValue("ismail", formVars.Form("chk_ismail")  );
                    doc.Element("configs").Element("config").SetElementValue("mail_from", formVars.Form("mailfrom"));
                    // The password is replaced only when a non-empty value is posted. Since
                    // getsetting sends the password blanked, submitting the form unchanged keeps
                    // the stored encrypted value. The output of encdec.Encrypt has &, ', ", > and
                    // < replaced by entity text before it is set.
                    if (formVars.Form("mailpassword") != "")
                        doc.Element("configs").Element("config").SetElementValue("mail_password", encdec.Encrypt(formVars.Form("mailpassword")).Replace("&", "&amp;").Replace("'", "&apos;").Replace("\"", "&quot;").Replace(">", "&gt;").Replace("<", "&lt;"));
                    doc.Element("configs").Element("config").SetElementValue("smtp_host", formVars.Form("smtphost"));
                    doc.Element("configs").Element("config").SetElementValue("smtp_port", formVars.Form("smtpport"));
                    doc.Element("configs").Element("config").SetElementValue("mail_to",formVars.Form("mailto"));
                    doc.Element("configs").Element("config").SetElementValue("cc_to",  formVars.Form("ccto"));
                    doc.Element("configs").Element("config").SetElementValue("repeat_mail",  formVars.Form("repeatmail"));
                    doc.Save(path);
                    bool done = sendcommamndfromcode("0", "reloadmail");
                    if (!done)
                    {
                        return "{\"status\":true,\"message\":\"Config save successfully. But App is not Running\"}";
                    }
                    else
                    {
                        return "{\"status\":true,\"message\":\"Config save successfully\"}";
                    }
                }
                else
                {
                    return "{\"status\":true,\"message\":\"Config File Not Exist\"}";  
                }
            }
            catch (Exception)
            {
                return "{\"status\":false,\"message\":\"Error on saving config\"}";
            }
        }

        /// <summary>
        /// Updates a channel's App_Data status file when the application couldn't be told to
        /// reload. An existing file is parsed, has type, source, chname and last_update
        /// overwritten, keeps its other fields, and is rewritten indented. A missing file is
        /// created with empty status fields.
        /// </summary>
        private void changesetting(string id, string sourcetype, string source,string chname)
        {
            string filepath = Server.MapPath("~/App_Data/") + id + ".json";
            if (File.Exists(filepath))
            {
                var str = File.ReadAllText(filepath);
                // The file must hold a JSON object. Otherwise the indexer assignments below throw.
                // The exception reaches SendRegistration's catch, which replies "Error Occured"
                // even though the XML profile was already written.
                dynamic myObject = JsonConvert.DeserializeObject(str);

                myObject["type"] = sourcetype;
                myObject["source"] = source;
                myObject["chname"] = chname;
                // The timestamp uses the server's current culture for the month name, e.g. "dd MMM
                // yyyy HH:mm:ss" gives a day, abbreviated month, year and 24-hour time.
                myObject["last_update"] = DateTime.Now.ToString("dd MMM yyyy HH:mm:ss");
                string output = JsonConvert.SerializeObject(myObject, Newtonsoft.Json.Formatting.Indented);
                System.IO.File.WriteAllText(filepath, output);
            }
            else
            {
                // In a new file, the string fields go through JavaScriptStringEncode so quotes and
                // backslashes stay valid JSON. id is inserted as it stands.
                string str= "{\"ID\":\"" + id + "\",\"type\":\"" + HttpUtility.JavaScriptStringEncode(sourcetype) + "\",\"source\":\"" + HttpUtility.JavaScriptStringEncode(source) + "\",\"chname\":\"" + HttpUtility.JavaScriptStringEncode(chname) + "\",\"black_status\":\"\",\"freeze_status\":\"\",\"audio_status\":\"\",\"io_status\":\"\",\"last_update\":\"" + DateTime.Now.ToString("dd MMM yyyy HH:mm:ss") + "\"}";
                System.IO.File.WriteAllText(filepath, str);
            }
        }

        /// <summary>
        /// Lists the programs in a stream source by running config\fmv.exe with ffprobe-style
        /// arguments and parsing its XML with getprogram. It returns a JSON array that is empty
        /// when the tool fails or prints nothing usable.
        /// </summary>
        [WebMethod]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public string Scanip(string ip, string interf)
        {
            List<programs> prog;
            string basePath = Server.MapPath("~");
            string parent = Path.GetFullPath(Path.Combine(basePath, @"..\"));
            string path = parent + @"config\config.xml";
            string bin = parent + @"config\fmv.exe";
            string output = string.Empty;
            if(File.Exists(path))
            {
                XDocument doc = XDocument.Load(path);
                // When config.xml exists, its nip value replaces the interf argument. This read
                // sits outside the try, so a missing nip element throws to the caller.
                interf = doc.Element("configs").Element("config").Element("nip").Value;
            }


            string str = "";
            // A non-empty interface address is appended as a localaddr query. For an ip of X and a
            // nip of Y, the input becomes X?localaddr=Y. A null interf also passes this check and
            // yields X?localaddr= with nothing after it.
            if (interf != "")
            {
                str = ip + "?localaddr=" + interf;
            }
            else
            {
                str = ip;
            }
            try
            {
                // Double quotes are stripped from the input so it stays one quoted argument on the
                // command line. -timeout 1000 is passed through to the tool.
                string arg = string.Format(@"-v quiet -print_format xml -show_programs -timeout 1000 ""{0}""", (str ?? "").Replace("\"", ""));

                using (var process = new Process())
                {
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.CreateNoWindow = true;
                    process.StartInfo.RedirectStandardOutput = true;
                    process.StartInfo.FileName = bin;
                    process.StartInfo.Arguments = arg;
                    process.Start();
                    var result = "";
                    // ReadToEnd blocks until the tool closes its output, which normally happens at
                    // exit, so the loop usually runs once.
                    do
                    {
                        result += process.StandardOutput.ReadToEnd();
                    } while (!process.HasExited);
                    output = result;
                }
            }
            catch
            {

            }
            // Any failure above leaves output empty. getprogram then fails to parse it and returns
            // an empty list, which serializes as "[]".
            prog = getprogram(output);

            return new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(prog);
        }
        /// <summary>
        /// Fetches metadata for a media URL with YoutubeDLSharp, using youtube-dl.exe from the
        /// config folder and the --rm-cache-dir option. It returns the video data as JSON, or "{}"
        /// when the fetch reports failure.
        /// </summary>
        [WebMethod]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public string getfomat(string url)
        {
            string noop = "{}";
            try
            {
                var cancellationToken = new CancellationToken(false);

                var ytdl = new YoutubeDL(4);
                var options = OptionSet.FromString(new string[] { "--rm-cache-dir" });
                string basePath = Server.MapPath("~");
                string parent = Path.GetFullPath(Path.Combine(basePath, @"..\"));

                string path = parent + @"config";
                // Sets the path to the binaries path of the project.
                ytdl.YoutubeDLPath = path + "\\youtube-dl.exe";
                // The async fetch runs on a thread-pool task and the request thread blocks on
                // Wait. Awaiting never returns to the ASP.NET request context, so the blocking
                // wait cannot deadlock on it.
                var task = Task.Run(async () =>
                {

                    return await ytdl.RunVideoDataFetch(url, cancellationToken, true, false, options);
                });
                task.Wait();
                var result = task.Result;


                if (result.Success)
                {
                    VideoData videoInfo = result.Data;

                    FormatData[] fmt = videoInfo.Formats;
                    String thumbs = videoInfo.Thumbnail;
                    // The query string is cut from the thumbnail URL, so ".../a.jpg?x=1" becomes
                    // ".../a.jpg". A null Thumbnail throws here and goes to the catch.
                    int indx = thumbs.IndexOf("?");
                    if (indx >= 0)
                        thumbs = thumbs.Remove(indx);
                    videoInfo.Thumbnail = thumbs;
                    for (int i = 0; i < fmt.Count(); i++)
                    {
                        // Formats whose AudioCodec is the literal "none" get " Video only"
                        // appended to their label, so the UI can tell them apart.
                        if (fmt[i].AudioCodec == "none")
                        {
                            fmt[i].Format = fmt[i].Format + " Video only";
                        }
                    }
                    videoInfo.Formats = fmt;
                    return new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(videoInfo);
                    
                }
                else
                {
                    return noop;

                }
            }
            catch (Exception )
            {
                // On an exception, the error JSON is written straight into the cleared response.
                // The method then still returns "{}" below.
                Context.Response.Clear();
                Context.Response.ContentType = "Application/json";
                Context.Response.Write("{\"Success\":false,\"message\":\"Error occured!\"}");
                
           
            }
            return noop;
        }

        /// <summary>
        /// Converts every cell of a DataTable to a JSON string value through ToString. An empty
        /// table returns an empty string, not "[]". Names and values are inserted without escaping,
        /// so they must not contain quotes or backslashes for the result to be valid JSON.
        /// </summary>
        public string DataTableToJSONWithStringBuilder(System.Data.DataTable table)
        {
            System.Text.StringBuilder JSONString = new System.Text.StringBuilder();
            if (table.Rows.Count > 0)
            {
                JSONString.Append("[");
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    JSONString.Append("{");
                    for (int j = 0; j < table.Columns.Count; j++)
                    {
                        // A comma follows every column except the last, and the row separator
                        // works the same way. Columns a and b with one row of 1 and 2 give
                        // [{"a":"1","b":"2"}].
                        if (j < table.Columns.Count - 1)
                        {
                            JSONString.Append("\"" + table.Columns[j].ColumnName.ToString() + "\":" + "\"" + table.Rows[i][j].ToString() + "\",");
                        }
                        else if (j == table.Columns.Count - 1)
                        {
                            JSONString.Append("\"" + table.Columns[j].ColumnName.ToString() + "\":" + "\"" + table.Rows[i][j].ToString() + "\"");
                        }
                    }
                    if (i == table.Rows.Count - 1)
                    {
                        JSONString.Append("}");
                    }
                    else
                    {
                        JSONString.Append("},");
                    }
                }
                JSONString.Append("]");
            }
            return JSONString.ToString();
        }

        /// <summary>
        /// Turns ffprobe-style XML from Scanip into programs. For each /ffprobe/programs/program,
        /// it reads the program_id attribute, takes the name from the first tag's value, and takes
        /// stream ids by codec_type. A whole-document parse failure, such as empty output, returns
        /// an empty list.
        /// </summary>
        private List<programs> getprogram(string str)
        {
            List<programs> plist = new List<programs>();
            try
            {

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(str);
                XmlNodeList nodes = doc.SelectNodes("/ffprobe/programs/program");
                foreach (XmlNode node in nodes)
                {
                    try
                    {
                        programs p = new programs();
                        p.program_id = node.Attributes["program_id"].InnerText; 
                        try
                        {
                            // The name comes from the first tag child, whatever its key. A missing
                            // tag or value attribute throws and the name falls back to "Service1".
                            p.program_name = node.SelectNodes("tag")[0].Attributes["value"].InnerText;

                        }
                        catch(Exception)
                        {
                            p.program_name = "Service1";
                        }

                        XmlNodeList snodes = node.SelectNodes("streams/stream");
                        foreach (XmlNode snode in snodes)
                        {
                            try
                            {
                                // A later stream of the same type overwrites an earlier one, so
                                // the last video and last audio ids win. A stream without
                                // codec_type or id is skipped by the inner catch.
                                switch (snode.Attributes["codec_type"].InnerText.ToLower())
                                {
                                    case "video":
                                        p.video_id = snode.Attributes["id"].InnerText;
                                        break;
                                    case "audio":
                                        p.audio_id = snode.Attributes["id"].InnerText;
                                        break;

                                }
                            }
                            catch (Exception)
                            {

                            }
                        }
                        // A program is added only when video_id and audio_id both differ from the
                        // empty string. Any exception in one program skips only that program.
                        if (p.video_id != "" && p.audio_id != "")
                        {
                            plist.Add(p);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
            return plist;
        }
        /// <summary>
        /// Parses /ffprobe/streams/stream XML. It sets program_id and program_name to empty
        /// strings, and sets video_id or audio_id to an empty string for each stream of that type.
        /// A parse failure returns the object as constructed.
        /// </summary>
        private programs getsrccodec(string str)
        {
            programs p = new programs();
            try
            {

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(str);
                XmlNodeList nodes = doc.SelectNodes("/ffprobe/streams/stream");
                p.program_id = "";
                p.program_name = "";
                foreach (XmlNode node in nodes)
                {
                    switch (node.Attributes["codec_type"].InnerText.ToLower())
                    {
                        case "video":
                            p.video_id = "";
                            break;
                        case "audio":
                            p.audio_id = "";
                            break;

                    }
                }
            }
            catch (Exception)
            {
            }
            return p;
        }


        /// <summary>
        /// Runs config\fmv.exe with -show_streams -pretty on the given file or URL and returns its
        /// raw XML output. It returns an empty string when the tool can't start, or when filename
        /// is null, since that throws inside the try.
        /// </summary>
        public string getsrcinfo(string filename)
        {
            string output = string.Empty;
            string basePath = Server.MapPath("~");
            string parent = Path.GetFullPath(Path.Combine(basePath, @"..\"));
            string bin = parent + @"config\fmv.exe";
            try
            {
                // Double quotes are removed so the name stays a single quoted argument. Only
                // placeholder {0} appears in the format, so the second argument adds nothing to
                // the command line.
                string arg = string.Format(@"-v quiet -print_format xml -show_streams -pretty ""{0}""", filename.Replace("\"", ""), filename.Contains(" ") ? "\"" : "");

                using (var process = new Process())
                {
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.CreateNoWindow = true;
                    process.StartInfo.RedirectStandardOutput = true;
                    process.StartInfo.FileName = bin;
                    process.StartInfo.Arguments = arg;
                    process.Start();
                    var result = "";
                    do
                    {
                        result += process.StandardOutput.ReadToEnd();
                    } while (!process.HasExited);

                    output = result;
                }
            }
            catch
            {

            }

            return output;
        }
        /// <summary>
        /// Reports whether getLic accepts config\mv.lic for the "OTRANSCODE" feature.
        /// </summary>
        bool checklic()
        {
            bool chstatus = false;
            string basePath = Server.MapPath("~");
            string parent = Path.GetFullPath(Path.Combine(basePath, @"..\"));
            chstatus = licence.getLic(parent + @"config\mv.lic", "OTRANSCODE");
            return chstatus;

        }
        /// <summary>
        /// Lists Ethernet and Wi-Fi interfaces, whatever their operational status. Each entry keeps
        /// the interface name and its first IPv4 address. display joins them as ip(name), so an
        /// interface named Ethernet with address A shows as A(Ethernet). An interface with no IPv4
        /// address keeps ip null and shows as (Ethernet).
        /// </summary>
        private List<networksi> getnetwork()
        {
            List<networksi> mylist = new List<networksi>();
            NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface item in interfaces)
            {
                if (item.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 || item.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                {
                    networksi nw = new networksi();
                    nw.name = item.Name;
                    foreach (UnicastIPAddressInformation ip in item.GetIPProperties().UnicastAddresses)
                    {
                        if (ip.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                        {
                            // The null check keeps the first IPv4 address found and ignores later
                            // ones on the same interface.
                            if (nw.ip == null) nw.ip = ip.Address.ToString();
                        }
                    }
                    nw.display = nw.ip + "(" + nw.name + ")";
                    mylist.Add(nw);
                }
            }
            return mylist;
        }
    }
}
