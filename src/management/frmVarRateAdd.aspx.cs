/*
 * Adds or edits one trans_dailyvar row holding margin and VaR figures for a selected instrument on
 * a date. Page_Load needs the ExchangeSegmentID session value and a "dtupto" query date. It wires
 * the instrument autocomplete and either presets the date (id "ADD") or loads the row through
 * FetchRecords. btnSave_Click builds insert or update SQL text directly, and it does so only for
 * segments "1", "4", "15" and "19". Numeric inputs pass through SqlNumber.
 */
using System;
using System.Data;
using System.Globalization;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using BusinessLogicLayer;

public partial class management_frmVarRateAdd : System.Web.UI.Page
{
    /// <summary>
    /// The engine is built with an empty connection string.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(string.Empty);
    Converter OConvert = new Converter();
    GenericMethod Gm = new GenericMethod();
    string Segid = "";
    string dtupto;
    /// <summary>
    /// Returns an invariant-culture decimal literal, or NULL when parsing fails, so a blank margin
    /// box is stored as SQL NULL. For example, "2.5" stays "2.5".
    /// </summary>
    private static string SqlNumber(string value)
    {
        decimal number;
        if (value != null && decimal.TryParse(value.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out number))
        {
            return number.ToString(CultureInfo.InvariantCulture);
        }
        return "NULL";
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        // Both the segment session value and the "dtupto" query value must be present, and
        // "dtupto" must parse as a date, or the page load throws.
        Segid = Session["ExchangeSegmentID"].ToString();
        dtupto = Request.QueryString["dtupto"].ToString();
        DateTime ddt = Convert.ToDateTime(dtupto);
        // The segment id must be an integer, and the parsed dtupto date limits the instrument list
        // built for the autocomplete.
        txtSelectionID.Attributes.Add("onkeyup", "CallAjax(this,'GenericAjaxList',event,'" + Gm.GetAssetsOrDerivative("D", Convert.ToInt32(Segid), 0, "NA", ddt) + "')");
        cmbForDate.EditFormatString = OConvert.GetDateFormat("Date");
        if (!IsPostBack)
        {
            // The client PageLoad script gets the segment id on the first request only.
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "jsPageLoad", "<script>PageLoad('" + HttpContext.Current.Session["ExchangeSegmentID"].ToString() + "');</script>");
            if (Request.QueryString["id"] != null)
            {
                string ret = Request.QueryString["id"].ToString();
                // "ADD" starts a new record with the date preset to dtupto. Any other id loads
                // that record.
                if (ret != "ADD")
                {
                    FetchRecords(Request.QueryString["id"].ToString());

                }
                else
                {
                    cmbForDate.Value = Convert.ToDateTime(dtupto);
                }
            }
        }

    }
    protected void btnSave_Click(object sender, EventArgs e)
    {
        // For any other segment the click does nothing, and the popup stays open with no message.
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString() == "1" || HttpContext.Current.Session["ExchangeSegmentID"].ToString() == "4" || HttpContext.Current.Session["ExchangeSegmentID"].ToString() == "15" || HttpContext.Current.Session["ExchangeSegmentID"].ToString() == "19")
        {
            if (Request.QueryString["id"] != null)
            {
                string query;
                if (Request.QueryString["id"].ToString() == "ADD")
                {
                    // The date text is split on '-' and its first two parts are swapped, so
                    // "a-b-c" becomes "b-a-c". For example, dd-MM-yyyy text is stored as
                    // MM-dd-yyyy. The text must contain at least two '-'. Segment and user ids go
                    // in unquoted, while company and financial year go in quoted.
                    oDBEngine.InsurtFieldValue("trans_dailyvar", "DailyVar_Date,DailyVar_SecurityVar,DailyVar_IndexVar,DailyVar_VarMargin,DailyVar_ExtremeLossRate,DailyVar_AdhocMargin,DailyVar_SpecialMargin,DailyVar_AppMargin,DailyVar_ProductSeriesID,DailyVar_ExchangeSegmentID,DailyVar_CompanyID,DailyVar_CreateUser,DailyVar_CreateDateTime,DailyVar_FinYear", "'" + cmbForDate.Text.Trim().Split('-')[1] + "-" + cmbForDate.Text.Trim().Split('-')[0] + "-" + cmbForDate.Text.Trim().Split('-')[2] + "'," + SqlNumber(txtSecurityVar.Text) + "," + SqlNumber(txtIndexVar.Text) + "," + SqlNumber(txtVarMargin.Text) + "," + SqlNumber(txtExtremeLossRate.Text) + "," + SqlNumber(txtAdhocMargin.Text) + "," + SqlNumber(txtSpecialMargin.Text) + "," + SqlNumber(txtAppMargin.Text) + "," + SqlNumber(txtSelectionID_hidden.Value) + "," + HttpContext.Current.Session["ExchangeSegmentID"].ToString() + ",'" + HttpContext.Current.Session["LastCompany"].ToString() + "'," + HttpContext.Current.Session["userid"].ToString() + ",getdate(),'" + HttpContext.Current.Session["LastFinYear"].ToString() + "'");
                    this.Page.ClientScript.RegisterStartupScript(this.GetType(), "script1", "<script>parent.editwin.close();</script>");
                }
                else
                {
                    // The update rewrites every column the insert sets, except that ModifyUser and
                    // ModifyDateTime replace the create columns.
                    query = "DailyVar_Date='" + cmbForDate.Text.Trim().Split('-')[1] + "-" + cmbForDate.Text.Trim().Split('-')[0] + "-" + cmbForDate.Text.Trim().Split('-')[2] + "',DailyVar_SecurityVar=" + SqlNumber(txtSecurityVar.Text) + ",DailyVar_IndexVar=" + SqlNumber(txtIndexVar.Text) + ",DailyVar_VarMargin=" + SqlNumber(txtVarMargin.Text) + ",DailyVar_ExtremeLossRate=" + SqlNumber(txtExtremeLossRate.Text) + ",DailyVar_AdhocMargin=" + SqlNumber(txtAdhocMargin.Text) + ",DailyVar_SpecialMargin=" + SqlNumber(txtSpecialMargin.Text) + ",DailyVar_AppMargin=" + SqlNumber(txtAppMargin.Text) + ",DailyVar_ProductSeriesID=" + SqlNumber(txtSelectionID_hidden.Value) + ",DailyVar_ExchangeSegmentID=" + HttpContext.Current.Session["ExchangeSegmentID"].ToString() + ",DailyVar_CompanyID='" + HttpContext.Current.Session["LastCompany"].ToString() + "',DailyVar_ModifyUser=" + HttpContext.Current.Session["userid"].ToString() + ",DailyVar_ModifyDateTime=getdate(),DailyVar_FinYear='" + HttpContext.Current.Session["LastFinYear"].ToString() + "'";
                    // A non-numeric id becomes "DailyVar_ID=NULL", which matches no row, so
                    // nothing is updated.
                    oDBEngine.SetFieldValue("trans_dailyvar", query, "DailyVar_ID=" + SqlNumber(Request.QueryString["id"].ToString()));
                    this.Page.ClientScript.RegisterStartupScript(this.GetType(), "script1", "<script>parent.editwin.close();</script>");
                }
            }
        }
    }
    protected void FetchRecords(string varid)
    {
        // The row is joined to master_equity on the series id. If no equity matches, the result is
        // empty and the form stays blank. The row is picked by the query-string id.
        DataTable dtchk = oDBEngine.GetDataTable("trans_dailyvar,master_equity", "DailyVar_Date,DailyVar_SecurityVar,DailyVar_IndexVar,DailyVar_VarMargin,DailyVar_ExtremeLossRate,DailyVar_AdhocMargin,DailyVar_SpecialMargin,DailyVar_AppMargin,DailyVar_ProductSeriesID,Ltrim(Rtrim(isnull(Equity_TickerSymbol,'')))+' ['+Ltrim(Rtrim(isnull(Equity_Series,'')))+'] ' as Equity_TickerSymbol", "DailyVar_ProductSeriesID=Equity_SeriesID and DailyVar_ID=" + SqlNumber(Request.QueryString["id"].ToString()));
        if (dtchk != null && dtchk.Rows.Count > 0)
        {
            txtSecurityVar.Text = Convert.ToString(dtchk.Rows[0]["DailyVar_SecurityVar"]);
            txtIndexVar.Text = Convert.ToString(dtchk.Rows[0]["DailyVar_IndexVar"]);
            txtVarMargin.Text = Convert.ToString(dtchk.Rows[0]["DailyVar_VarMargin"]);
            txtExtremeLossRate.Text = Convert.ToString(dtchk.Rows[0]["DailyVar_ExtremeLossRate"]);
            txtAdhocMargin.Text = Convert.ToString(dtchk.Rows[0]["DailyVar_AdhocMargin"]);
            txtSpecialMargin.Text = Convert.ToString(dtchk.Rows[0]["DailyVar_SpecialMargin"]);
            txtAppMargin.Text = Convert.ToString(dtchk.Rows[0]["DailyVar_AppMargin"]);
            // The visible box shows "SYMBOL [SERIES] " with a trailing space, and the series id
            // goes to the client through SetIntruments below.
            txtSelectionID.Text = Convert.ToString(dtchk.Rows[0]["Equity_TickerSymbol"]);
            // The stored date is converted to a string and then parsed back with the current
            // culture.
            cmbForDate.Date = Convert.ToDateTime(Convert.ToString(dtchk.Rows[0]["DailyVar_Date"]));
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "jsSetIntruments", "<script>SetIntruments('" + Convert.ToString(dtchk.Rows[0]["DailyVar_ProductSeriesID"]) + "');</script>");
        }
    }
}
