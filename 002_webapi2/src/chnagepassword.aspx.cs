/*
 * When the button is clicked, this page opens transcoder.sqlite in its own folder, creates the
 * streams table if it is missing and adds one stream row, closing the connection even when a step
 * throws.
 */
using Newtonsoft.Json;
using System;
using System.Data.SQLite;
using System.Runtime.Serialization.Json;
using System.Web;
using System.Web.UI;

namespace webapi2
{
    public partial class chnagepassword : System.Web.UI.Page
    {
        SQLiteConnection sql_con;
        SQLiteCommand sql_cmd;
        SQLiteDataAdapter DB;
        protected void Page_Load(object sender, EventArgs e)
        {
            
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            String path = Server.MapPath("");
            // Server.MapPath("") gives the physical folder of the current request, so the database
            // file sits beside the page; SQLite creates the file on first open.
            sql_con = new SQLiteConnection("Data Source=" + path + "\\transcoder.sqlite;Version=3;");
            sql_con.Open();
            try
            {
                String table = "CREATE TABLE IF NOT EXISTS streams (ID INTEGER PRIMARY KEY ,source varchar(200), destination varchar(200),msg varchar(100),status INTEGER,last_update text )";
                SQLiteCommand command = new SQLiteCommand(table, sql_con);
                command.ExecuteNonQuery();
                // The ID is given explicitly, so a second click breaks the primary-key constraint
                // and throws; the finally block still closes the connection.
                table = "Insert into streams (ID ,source, destination,msg,status,last_update) values (1,'udp://224.2.2.2:2000', 'udp://224.2.2.4:3000','Running',1,datetime('now'))";
                command = new SQLiteCommand(table, sql_con);
                command.ExecuteNonQuery();
            }
            finally
            {
                sql_con.Close();
            }
        }
    }
}
