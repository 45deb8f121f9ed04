/*
 * Provides the popup for adding or editing one trade entry. On first load, FnSegment sets the
 * segment label from Session["ExchangeSegmentID"], and the "type" query value picks the mode.
 * "Add" only runs the client PageLoad_Add script; any other value runs FnEditMode, which loads the
 * trade by the "id" query value through TradesEntryDisplayCOMM and fills the form.
 * BtnUpdateAdd_Click reads "type" again and sends the form to InsertRecord or ModifyRecord. Each
 * of those passes parallel field, type and value arrays to SQLProcedures, then registers the
 * client closepopup script. All paths depend on session keys set elsewhere and on the "date" query
 * value.
 */
using System;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DevExpress.Web.ASPxEditors;
using BusinessLogicLayer;

public partial class management_tradeentrycommpopup : System.Web.UI.Page
{
    /// <summary>
    /// Used here only for the page-access check.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(ConfigurationManager.AppSettings["DBConnectionDefault"]);
    Converter oconverter = new Converter();
    /// <summary>
    /// Holds the result of the last procedure call; only FnEditMode reads its tables.
    /// </summary>
    DataSet ds = new DataSet();

    #region For Page Load

    protected void Page_PreInit(object sender, EventArgs e)
    {
        // Access is checked against the requested URL on the first request only, not on postbacks.
        if (!IsPostBack)
        {
            String strPageURL = HttpContext.Current.Request.Url.ToString();
            oDBEngine.Call_CheckPageaccessebility(strPageURL);
        }
    }
    protected void Page_Load(object sender, EventArgs e)
    {

        // A missing userid only registers the client SignOff script; the rest of Page_Load still
        // runs.
        if (HttpContext.Current.Session["userid"] == null)
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
        }

        // On postbacks, the label and form keep their posted values, because they are filled only
        // here.
        if (!IsPostBack)
        {
            FnSegment();

            // The "type" key is required, because ToString on a missing key throws. The comparison
            // is exact and case-sensitive, so "add" or any other text opens edit mode.
            if (Request.QueryString["type"].ToString() == "Add")
            {
                Page.ClientScript.RegisterStartupScript(this.GetType(), "pageload", "<script>PageLoad_Add();</script>");

            }
            else
            {

                FnEditMode();
            }
        }
    }

    /// <summary>
    /// Compares the trimmed ExchangeSegmentID as text against each known ID in turn, and at most
    /// one test can match. IDs with no entry leave the label as it was: for example "16", "19",
    /// "20" or "28", anything above "58", and zero-padded text such as "01".
    /// </summary>
    private void FnSegment()
    {
        // The session key must be set, since ToString on a missing key throws before any label is
        // assigned.
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "1")
        {
            litSegmentMain.Value = "NSE - CM";
        }
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "2")
        {
            litSegmentMain.Value = "NSE - FO";
        }
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "3")
        {
            litSegmentMain.Value = "NSE - CDX";
        }
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "4")
        {
            litSegmentMain.Value = "BSE - CM";
        }
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "5")
        {
            litSegmentMain.Value = "BSE - FO";
        }
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "6")
        {
            litSegmentMain.Value = "BSE - CDX";
        }
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "7")
        {
            litSegmentMain.Value = "MCX - COMM";
        }
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "8")
        {
            litSegmentMain.Value = "MCXSX - CDX";
        }
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "9")
        {
            litSegmentMain.Value = "NCDEX - COMM";
        }
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "10")
        {
            litSegmentMain.Value = "DGCX - COMM";
        }
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "11")
        {
            litSegmentMain.Value = "NMCE - COMM";
        }
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "12")
        {
            litSegmentMain.Value = "ICEX - COMM";
        }
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "13")
        {
            litSegmentMain.Value = "USE - CDX";
        }
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "14")
        {
            litSegmentMain.Value = "NSEL - SPOT";
        }
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "15")
        {
            litSegmentMain.Value = "CSE - CM";
        }
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "17")
        {
            litSegmentMain.Value = "ACE - COMM";
        }
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "18")
        {
            litSegmentMain.Value = "INMX - COMM";
        }
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "21")
        {
            litSegmentMain.Value = "BFX - COMM";
        }
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "22")
        {
            litSegmentMain.Value = "INSX - COMM";
        }
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "23")
        {
            litSegmentMain.Value = "INFX - COMM";
        }
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "24")
        {
            litSegmentMain.Value = "UCX - COMM";
        }
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "25")
        {
            litSegmentMain.Value = "INBX - COMM";
        }
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "26")
        {
            litSegmentMain.Value = "INAX - COMM";
        }
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "27")
        {
            litSegmentMain.Value = "INEX - COMM";
        }
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "29")
        {
            litSegmentMain.Value = "INPX - COMM";
        }
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "30")
        {
            litSegmentMain.Value = "INUX - COMM";
        }
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "31")
        {
            litSegmentMain.Value = "INGX - COMM";
        }
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "32")
        {
            litSegmentMain.Value = "CME - COMM";
        }
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "33")
        {
            litSegmentMain.Value = "CBOT - COMM";
        }
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "34")
        {
            litSegmentMain.Value = "NYMEX - COMM";
        }
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "35")
        {
            litSegmentMain.Value = "COMEX - COMM";
        }
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "36")
        {
            litSegmentMain.Value = "CMED - COMM";
        }
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "37")
        {
            litSegmentMain.Value = "SGX - COMM";
        }
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "38")
        {
            litSegmentMain.Value = "LME - COMM";
        }
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "39")
        {
            litSegmentMain.Value = "IINX - COMM";
        }
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "40")
        {
            litSegmentMain.Value = "INOX - COMM";
        }
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "41")
        {
            litSegmentMain.Value = "IFSC - COMM";
        }
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "42")
        {
            litSegmentMain.Value = "IACX - COMM";
        }
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "43")
        {
            litSegmentMain.Value = "HGNH - COMM";
        }
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "44")
        {
            litSegmentMain.Value = "NHUA - COMM";
        }
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "45")
        {
            litSegmentMain.Value = "OCBC - COMM";
        }
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "46")
        {
            litSegmentMain.Value = "STRA - COMM";
        }
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "47")
        {
            litSegmentMain.Value = "ARBE - COMM";
        }
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "48")
        {
            litSegmentMain.Value = "ARBM - COMM";
        }
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "49")
        {
            litSegmentMain.Value = "IIBX - COMM";
        }
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "50")
        {
            litSegmentMain.Value = "BSE - COMM";
        }
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "51")
        {
            litSegmentMain.Value = "NSE - COMM";
        }
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "52")
        {
            litSegmentMain.Value = "INKX - COMM";
        }
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "53")
        {
            litSegmentMain.Value = "INQX - COMM";
        }
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "54")
        {
            litSegmentMain.Value = "INWX - COMM";
        }
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "55")
        {
            litSegmentMain.Value = "INRX - COMM";
        }
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "56")
        {
            litSegmentMain.Value = "IBPX - COMM";
        }
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "57")
        {
            litSegmentMain.Value = "STONX - COMM";
        }
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim() == "58")
        {
            // This is the highest ID handled; later IDs fall through all tests unchanged.
            litSegmentMain.Value = "APM - COMM";
        }
    }
    private void FnEditMode()
    {
        // The three arrays are parallel: entry i of fields, stype and values describes one
        // procedure parameter, so their lengths and orders must stay aligned.
        string[] fields = new string[6];
        string[] stype = new string[6];
        string[] values = new string[6];

        fields[0] = "Date";
        fields[1] = "Segment";
        fields[2] = "MasterSegment";
        fields[3] = "Companyid";
        fields[4] = "BranchHierchy";
        fields[5] = "Type";

        stype[0] = "V";
        stype[1] = "V";
        stype[2] = "V";
        stype[3] = "V";
        stype[4] = "V";
        stype[5] = "V";

        // Needs the "date" and "id" query values and the usersegid, ExchangeSegmentID and
        // LastCompany session keys; a missing one throws here.
        values[0] = Request.QueryString["date"].ToString().Trim();
        values[1] = Session["usersegid"].ToString().Trim();
        values[2] = Session["ExchangeSegmentID"].ToString().Trim();
        values[3] = Session["LastCompany"].ToString().Trim();
        // The trade id from the query travels in the parameter named BranchHierchy.
        values[4] = Request.QueryString["id"].ToString().Trim();
        // Type is fixed to "PopShow" for this call.
        values[5] = "PopShow";

        ds = SQLProcedures.SelectProcedureArrDS("TradesEntryDisplayCOMM", fields, stype, values);

        // When no trade is found, the popup falls back to the add-mode client script instead of
        // filling the form.
        if (ds.Tables[0].Rows.Count > 0)
        {
            // Only the first row is used, even if the procedure returns more.
            txtorderno.Text = ds.Tables[0].Rows[0]["ComExchangeTrades_OrderNumber"].ToString().Trim();
            txttradeno.Text = ds.Tables[0].Rows[0]["ComExchangeTrades_TradeNumber"].ToString().Trim();
            // The hidden box keeps the product series id, which InsertRecord and ModifyRecord send
            // as SCRIP; the visible box shows the scrip name.
            txtInstrument_hidden.Text = ds.Tables[0].Rows[0]["ComExchangeTrades_ProductSeriesID"].ToString().Trim();
            txtInstrument.Text = ds.Tables[0].Rows[0]["ScripName"].ToString().Trim();
            txtCategory.Text = ds.Tables[0].Rows[0]["ComExchangeTrades_TradeCategory"].ToString().Trim();
            txtqty.Text = ds.Tables[0].Rows[0]["ComExchangeTrades_QuantityLots"].ToString().Trim();
            txtrate.Text = ds.Tables[0].Rows[0]["ComExchangeTrades_UnitPrice"].ToString().Trim();
            string Brok_Oth = null;

            // After trimming, exactly "0BRKG" gives "1"; anything else, including empty, gives
            // "2".
            if (ds.Tables[0].Rows[0]["ComExchangeTrades_Remarks"].ToString().Trim() == "0BRKG")
            {
                Brok_Oth = "1";
            }
            else
            {
                Brok_Oth = "2";
            }

            // Brok_Oth is always "1" or "2" here, so it can be placed inside the quoted script
            // argument.
            Page.ClientScript.RegisterStartupScript(this.GetType(), "pageload", "<script>PageLoad_Edit('" + Brok_Oth.Trim() + "');</script>");
        }
        else
        {

            Page.ClientScript.RegisterStartupScript(this.GetType(), "pageload", "<script>PageLoad_Add();</script>");
        }
    }

    #endregion
    protected void BtnUpdateAdd_Click(object sender, EventArgs e)
    {
        // Derivation: starts at "4"; bought-from "Clients" alone gives "1", sold-to "Clients"
        // alone gives "2", and both give "3".
        string BuySaleType = "4";
        // Compares the displayed item text, case-sensitively; each combo must have a selected item
        // or SelectedItem is null.
        if (cmbBoughtfrom.SelectedItem.Text == "Clients")
        {
            BuySaleType = "1";
        }
        if (cmbSoldTo.SelectedItem.Text == "Clients")
        {
            if (BuySaleType.Trim() == "4")
            {
                BuySaleType = "2";
            }
            else
            {
                BuySaleType = "3";
            }
        }
        /*
         *   
            1 -> Buy (Client)
            2 -> Sell (Client)
            3 -> Buy (Client)  - Sell (Client)
            4 -> Buy (Non-Client) - Sell (Non-Client) 
         * 
         */

        //Add
        if (Request.QueryString["type"].ToString() == "Add")
        {
            // Only the add path uses BuySaleType; ModifyRecord takes no type code.
            InsertRecord(BuySaleType.Trim());
        }
        //Modify
        else
        {
            // Any "type" other than "Add" updates the trade named by the "id" query value.
            ModifyRecord();

        }
    }
    private void InsertRecord(string BuySaleType)
    {

        // Eighteen parallel entries, one per parameter of TradesEntryComm, in the same index order
        // across the three arrays.
        string[] fields = new string[18];
        string[] stype = new string[18];
        string[] values = new string[18];

        fields[0] = "date";
        fields[1] = "segment";
        fields[2] = "Companyid";
        fields[3] = "createuser";
        fields[4] = "finyear";
        fields[5] = "SETTNO";
        fields[6] = "SETTTYPE";
        fields[7] = "BUYCLIENT";
        fields[8] = "SELLCLIENT";
        fields[9] = "SCRIP";
        fields[10] = "QTY";
        fields[11] = "RATE";
        fields[12] = "ORDERNO";
        fields[13] = "TRADENO";
        fields[14] = "Remarks";
        fields[15] = "CATEGORY";
        fields[16] = "MASTERSEGMENT";
        fields[17] = "TYPE";

        stype[0] = "V";
        stype[1] = "V";
        stype[2] = "V";
        stype[3] = "V";
        stype[4] = "V";
        stype[5] = "V";
        stype[6] = "V";
        stype[7] = "V";
        stype[8] = "V";
        stype[9] = "V";
        // QTY and RATE are the only entries with type code "DE"; all others here are "V".
        stype[10] = "DE";
        stype[11] = "DE";
        stype[12] = "V";
        stype[13] = "V";
        stype[14] = "V";
        stype[15] = "V";
        stype[16] = "V";
        stype[17] = "V";


        // Needs the "date" query value and the usersegid, LastCompany, userid, LastFinYear and
        // LastSettNo session keys.
        values[0] = Request.QueryString["date"].ToString().Trim();
        values[1] = Session["usersegid"].ToString().Trim();
        values[2] = Session["LastCompany"].ToString().Trim();
        values[3] = Session["userid"].ToString().Trim();
        values[4] = Session["LastFinYear"].ToString().Trim();
        // The trimmed LastSettNo is split into its first seven characters as SETTNO and its eighth
        // as SETTTYPE, so it must be at least 8 long. For example, "ABCDEFGH" gives "ABCDEFG" and
        // "H", and anything past the eighth character is dropped.
        values[5] = Session["LastSettNo"].ToString().Trim().Substring(0, 7);
        values[6] = Session["LastSettNo"].ToString().Trim().Substring(7, 1);
        // The hidden boxes carry the buyer and seller ids picked on the client, not the visible
        // names.
        values[7] = txtbuy_hidden.Text.Trim();
        values[8] = txtsell_hidden.Text.Trim();
        values[9] = txtInstrument_hidden.Text.Trim();
        // Quantity and rate are passed as the trimmed text of the boxes.
        values[10] = txtqty.Text.Trim();
        values[11] = txtrate.Text.Trim();
        values[12] = txtorderno.Text.Trim();
        values[13] = txttradeno.Text.Trim();
        // The dropdown's value, not its text, is sent as Remarks.
        values[14] = ddlremarks.SelectedItem.Value.Trim();
        values[15] = txtCategory.Text.Trim();
        // MASTERSEGMENT uses the same session key FnSegment uses for the label.
        values[16] = HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim();
        values[17] = BuySaleType.Trim();

        // closepopup('1') is registered only after the call returns, so the client is told of an
        // add only when the procedure does not throw.
        ds = SQLProcedures.SelectProcedureArrDS("[TradesEntryComm]", fields, stype, values);
        ScriptManager.RegisterStartupScript(this, this.GetType(), "hi", "closepopup('1');", true);
    }
    /// <summary>
    /// Same as InsertRecord, except there are no buy/sell client fields or type code, and the trade
    /// is found by EXCHID from the "id" query value.
    /// </summary>
    private void ModifyRecord()
    {

        // Sixteen parallel entries. After SETTTYPE, positions shift down by two from InsertRecord,
        // because the two client fields are missing.
        string[] fields = new string[16];
        string[] stype = new string[16];
        string[] values = new string[16];

        fields[0] = "date";
        fields[1] = "segment";
        fields[2] = "Companyid";
        fields[3] = "createuser";
        fields[4] = "finyear";
        fields[5] = "SETTNO";
        fields[6] = "SETTTYPE";
        fields[7] = "SCRIP";
        fields[8] = "QTY";
        fields[9] = "RATE";
        fields[10] = "ORDERNO";
        fields[11] = "TRADENO";
        fields[12] = "Remarks";
        fields[13] = "CATEGORY";
        fields[14] = "MASTERSEGMENT";
        fields[15] = "EXCHID";

        stype[0] = "V";
        stype[1] = "V";
        stype[2] = "V";
        stype[3] = "V";
        stype[4] = "V";
        stype[5] = "V";
        stype[6] = "V";
        stype[7] = "V";
        // The "DE" codes follow QTY and RATE to positions 8 and 9.
        stype[8] = "DE";
        stype[9] = "DE";
        stype[10] = "V";
        stype[11] = "V";
        stype[12] = "V";
        stype[13] = "V";
        stype[14] = "V";
        stype[15] = "V";


        values[0] = Request.QueryString["date"].ToString().Trim();
        values[1] = Session["usersegid"].ToString().Trim();
        values[2] = Session["LastCompany"].ToString().Trim();
        values[3] = Session["userid"].ToString().Trim();
        values[4] = Session["LastFinYear"].ToString().Trim();
        // The same 7+1 split of LastSettNo as in InsertRecord, with the same minimum length of 8.
        values[5] = Session["LastSettNo"].ToString().Trim().Substring(0, 7);
        values[6] = Session["LastSettNo"].ToString().Trim().Substring(7, 1);
        values[7] = txtInstrument_hidden.Text.Trim();
        values[8] = txtqty.Text.Trim();
        values[9] = txtrate.Text.Trim();
        values[10] = txtorderno.Text.Trim();
        values[11] = txttradeno.Text.Trim();
        values[12] = ddlremarks.SelectedItem.Value.Trim();
        values[13] = txtCategory.Text.Trim();
        values[14] = HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim();
        // EXCHID is the same "id" query value FnEditMode used to load this trade.
        values[15] = Request.QueryString["id"].ToString().Trim();

        ds = SQLProcedures.SelectProcedureArrDS("[TradesEntryModifyCOMM]", fields, stype, values);
        // closepopup('2') tells the client an edit was saved, while InsertRecord sends '1'.
        ScriptManager.RegisterStartupScript(this, this.GetType(), "hi", "closepopup('2');", true);
    }
}
