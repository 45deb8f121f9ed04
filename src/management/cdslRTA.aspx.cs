/*
 * Serves as the page shell for a DevExpress grid whose callbacks turn on the filter row or clear
 * the filter. Access is checked on first load, and the client is signed off when the session has
 * no userid.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DevExpress.Web.ASPxGridView;
public partial class management_cdslRTA : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    DBEngine oDBEngine = new DBEngine(String.Empty);
    /// <summary>
    /// Access check by full URL, run on first load only.
    /// </summary>
    protected void Page_PreInit(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            String strPageURL = System.Web.HttpContext.Current.Request.Url.ToString();
            oDBEngine.Call_CheckPageaccessebility(strPageURL);
        }
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        if (System.Web.HttpContext.Current.Session["userid"] == null)
        {
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
        }
        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "heightL", "<script>height();</script>");
    }
    /// <summary>
    /// Callback parameter "s" turns the filter row on and "All" clears the filter expression; any
    /// other value changes nothing. The handler is named gridEquity_CustomCallback but acts on
    /// gridProduct.
    /// </summary>
    protected void gridEquity_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
        if (e.Parameters == "s")
        {
            gridProduct.Settings.ShowFilterRow = true;
        }
        if (e.Parameters == "All")
        {
            gridProduct.FilterExpression = string.Empty;
        }
    }
}
