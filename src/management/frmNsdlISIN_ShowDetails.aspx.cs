/*
 * Shows the RTA code, name, address, phone and fax for the ISIN id given in the Id query string,
 * filled from the first row returned by sp_ShowNsdlISIN_Detail.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class management_frmNsdlISIN_ShowDetails : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    public string[] InputName = new string[20];
    public string[] InputType = new string[20];
    public string[] InputValue = new string[20];
    
    protected void Page_Load(object sender, EventArgs e)
    {
        if (System.Web.HttpContext.Current.Session["userid"] == null)
        {
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
            // Returns here when userid is missing, so no lookup runs.
            return;
        }

        ClearArr();

        InputName[0] = "nsdl_isin_id";
        InputType[0] = "V";
        // A missing Id query string makes ToString throw; otherwise the value is sent unchanged as
        // a V parameter.
        InputValue[0] = Request.QueryString["Id"].ToString();

        DataTable dt = SQLProcedures.SelectProcedureArr("sp_ShowNsdlISIN_Detail", InputName, InputType, InputValue);

        // When no rows come back, the fields keep whatever the markup set.
        if (dt.Rows.Count > 0)
        {
           txtRTACode.Text = dt.Rows[0]["NSDLISIN_RTACode"].ToString();
           txtRTAName.Text = dt.Rows[0]["NSDLISIN_RTAName"].ToString();
           memoAddr.Text = dt.Rows[0]["Address"].ToString();
           memoPhone.Text = dt.Rows[0]["NsdlBPList_BPPhone"].ToString();
           memoFax.Text = dt.Rows[0]["NsdlBPList_BPFax"].ToString();
        }
    }
    /// <summary>
    /// Resets slots 0 to 18 of each array; this page uses only slot 0.
    /// </summary>
    public void ClearArr()
    {
        Array.Clear(InputName, 0, InputName.Length - 1);
        Array.Clear(InputType, 0, InputType.Length - 1);
        Array.Clear(InputValue, 0, InputValue.Length - 1);
               
    }
}
