namespace webapi2
{
    public partial class chnagepassword
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.Button Button1;
    }
}
