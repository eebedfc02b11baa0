/*
 * When the button is clicked, this page opens the same transcoder.sqlite file beside the page,
 * creates the user_login table if it is missing, inserts two user rows with status 1 and then
 * closes the connection.
 */
using Newtonsoft.Json;
using System;
using System.Data.SQLite;
using System.Runtime.Serialization.Json;
using System.Web;
using System.Web.UI;

namespace webapi2
{
    public class index : System.Web.UI.Page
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
            sql_con = new SQLiteConnection("Data Source=" + path + "\\transcoder.sqlite;Version=3;");
            sql_con.Open();
            // AUTOINCREMENT makes SQLite give each new row an ID above any it has used before, so
            // IDs are not reused after deletes.
            String table = "CREATE TABLE IF NOT EXISTS user_login (ID INTEGER PRIMARY KEY AUTOINCREMENT,user_name varchar(100), password varchar(100),name varchar(100),status INTEGER )";
            SQLiteCommand command = new SQLiteCommand(table, sql_con);
            command.ExecuteNonQuery();
            // No ID is supplied, so each click adds two more rows with new IDs; the first click on
            // an empty table gives them IDs 1 and 2.
            table = "Insert into user_login (user_name, password,name,status) values ('jdoe', 'PASSWORD_PLACEHOLDER','John Doe',1)";
            command = new SQLiteCommand(table, sql_con);
            command.ExecuteNonQuery();
            table = "Insert into user_login (user_name, password,name,status) values ('rdoe', 'PASSWORD_PLACEHOLDER','Richard Doe',1)";
            command = new SQLiteCommand(table, sql_con);
            command.ExecuteNonQuery();
            sql_con.Close();
        }
    }
}
