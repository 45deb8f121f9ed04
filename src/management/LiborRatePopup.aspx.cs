/*
 * Shows a popup that adds or edits a single rate row in Trans_Libor, keyed by a currency and a
 * rate date. Page_Load reads the "id" query value into the id field; on the first request for an
 * existing row, filldata loads that row into the form. On save, btnSave_Click checks the inputs
 * and checks whether the row exists. It then calls the InsertFetchUpDel_LiborRate procedure
 * through three parallel Field/Type/Value arrays, and the Action slot selects Insert or Edit.
 * Client scripts registered with the page close the parent window, and the opener script refreshes
 * the grid.
 */
using System;
using System.Data;
using System.Configuration;
using System.Globalization;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using BusinessLogicLayer;


public partial class management_LiborRatePopup : System.Web.UI.Page
{
    /// <summary>
    /// One engine per page instance, opened on the "DBConnectionDefault" app setting; every query
    /// in this page goes through it.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"]);
    GenericMethod Gm = new GenericMethod();
    /// <summary>
    /// Set in Page_Load on every request, including postbacks, so btnSave_Click (which runs after
    /// Page_Load) can rely on it. The value "Add" means a new row; any other value is a Libor_ID.
    /// </summary>
    string id;
    private static string SqlNumber(string value)
    {
        // Returns the value as an invariant-culture decimal literal, or the bare word NULL when it
        // does not parse. For example " 1,000.5 " becomes "1000.5", and "abc", an empty string or
        // null give "NULL". The result can therefore be placed straight into SQL text without
        // quotes.
        decimal number;
        if (value != null && decimal.TryParse(value.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out number))
        {
            return number.ToString(CultureInfo.InvariantCulture);
        }
        return "NULL";
    }
    private void filldata()
    {
       // The single quotes in id are doubled before the id goes into the literal. The code reads
       // Rows[0] without checking, so the id must match an existing row.
       DataTable dt = oDBEngine.GetDataTable("select * from Trans_Libor where Libor_ID='" + id.Replace("'", "''") + "'");
       // Looks up the stored currency. Column 0 is the display text "Name [AlphaCode]" and column
       // 1 is the Currency_id.
       string[,] FromCurr = oDBEngine.GetFieldValue("Master_Currency", "isnull(rtrim(Currency_Name),'')+' ['+isnull(rtrim(Currency_AlphaCode),'')+']',Currency_id", "Currency_id='" + dt.Rows[0]["Libor_CurFrom"].ToString() + "'", 2);
       txtFromCurrency.Text = FromCurr[0, 0].Trim();
       // The hidden box keeps the id that btnSave_Click reads back, while the visible box only
       // shows the text.
       txtFromCurrency_hidden.Text = FromCurr[0, 1].Trim();
       DtAddRateDate.Value = Convert.ToDateTime(dt.Rows[0]["Libor_DateFrom"]);
       // The date cannot be changed on edit. This keeps the stored date for the date-and-currency
       // existence check in btnSave_Click.
       DtAddRateDate.ClientEnabled = false;
       txtFXRate.Text = dt.Rows[0]["Libor_Rate"].ToString();
    }
    protected void Page_PreInit(object sender, EventArgs e)
    {
        string[] args = {"null"};
        Gm.PageInitializer(GenericMethod.WhichCall.PageLoad, args);
        
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        // A missing session only queues the client SignOff script. The rest of the load still
        // runs.
        if (Session["userid"] == null)
        {
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
        }
        // The "id" query value is required, because ToString on a missing value throws before any
        // other work.
        id = Request.QueryString["id"].ToString();
        // The row is loaded only on the first GET, so postbacks keep what the user typed instead
        // of reloading the stored row.
        if (!IsPostBack)
        {
            if (id != "Add")
            {
                filldata();
            }
        }
        // The onkeyup attribute is added again on every request. Its argument comes from
        // Gm.GetCurrencyDetail.
        txtFromCurrency.Attributes.Add("onkeyup", "CallAjax(this,'GenericAjaxList',event,'" + Gm.GetCurrencyDetail() + "')");
    }

    protected void btnSave_Click(object sender, EventArgs e)
    {
        string FromCurr = "";


        // The hidden value may hold extra parts after a '~'. Only the text before the first '~' is
        // used as the currency id, so "5~x" gives "5".
        if (txtFromCurrency_hidden.Text.Contains("~"))
        {
            FromCurr = txtFromCurrency_hidden.Text.Split('~')[0];
        }
        else
        {
            FromCurr = txtFromCurrency_hidden.Text;
        }

        // The three checks run in order and share the script key "fxratealert". Each check returns
        // on failure, so only the first failing field shows an alert.
        if (txtFromCurrency.Text.Length == 0)
        {
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "fxratealert", "alert('Please Select From Currency.');", true);
            txtFromCurrency.Focus();
            return;
        }

        // The date also counts as missing when its text equals the fixed "1/1/1900 12:00:00 AM"
        // value.
        if ((DtAddRateDate.Text.Length == 0) || (DtAddRateDate.Value == "") || (DtAddRateDate.Text == "1/1/1900 12:00:00 AM"))
        {
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "fxratealert", "alert('Please Select Rate Date.');", true);
            DtAddRateDate.Focus();
            return;
        }

        if (txtFXRate.Text.Length == 0)
        {
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "fxratealert", "alert('Please Insert FX Margin Rate.');", true);
            txtFXRate.Focus();
            return;
        }

        if (id == "Add")
        {
            // This opener-refresh script is registered before the duplicate check. It is therefore
            // still emitted when the check below returns early.
            string FinalStr = "<script language='javascript'>window.opener.PopulateGrid('" + HttpUtility.JavaScriptStringEncode(id) + "');window.close();</script>";
            ClientScript.RegisterStartupScript(this.GetType(), "JScript", FinalStr);

            string str = "";

            // The same currency on the same date may not appear twice. A count greater than zero
            // stops the insert. SqlNumber turns a non-numeric id into NULL, so that comparison
            // matches no rows.
            int validate = oDBEngine.getCount("Trans_Libor", "Libor_DateFrom='" + Convert.ToDateTime(DtAddRateDate.Value).ToString() + "' and (Libor_CurFrom=" + SqlNumber(FromCurr) + ")");
            if (validate > 0)
            {
                str = "alert('This Combination Already Exist. !'); parent.editwin.close();";
                System.Web.UI.ScriptManager.RegisterStartupScript(this, typeof(Page), this.UniqueID, str, true);
                return;
            }



            // The three arrays are kept parallel by index. Only slots 0 to 12 are filled, and
            // slots 13 to 15 stay null.
            String[] Field = new string[16];
            String[] Type = new string[16];
            String[] Value = new string[16];

            Field[0] = "Action";
            Type[0] = "V";
            Value[0] = "Insert";


            Field[1] = "Insert_RateDate";
            Field[2] = "Insert_FromCurrency";
            Field[3] = "Insert_CreateUser";
            Field[4] = "Insert_CreateDateTime";
            Field[5] = "Insert_Rate";

            Type[1] = "D";
            Type[2] = "I";
            Type[3] = "I";
            Type[4] = "D";
            Type[5] = "DE";

            Value[1] = Convert.ToDateTime(DtAddRateDate.Value).ToString();
            Value[2] = FromCurr;
            Value[3] = HttpContext.Current.Session["userid"].ToString();
            Value[4] = oDBEngine.GetDate().ToString();
            Value[5] = txtFXRate.Text;


            Field[6] = "Update_RateDate";
            Field[7] = "Update_FromCurrency";
            Field[8] = "Update_ModifyUser";
            Field[9] = "Update_ModifyDateTime";
            Field[10] = "Update_Rate";

            Type[6] = "D";
            Type[7] = "I";
            Type[8] = "I";
            Type[9] = "D";
            Type[10] = "DE";

            // For an insert, only the Insert_* slots carry form data. The Update_* and Delete_*
            // slots get the fixed values "1900-01-01" and "0".
            Value[6] = "1900-01-01";
            Value[7] = "0";
            Value[8] = "0";
            Value[9] = "1900-01-01";
            Value[10] = "0";


            Field[11] = "Delete_RateDate";
            Field[12] = "Delete_FromCurrency";

            Type[11] = "D";
            Type[12] = "I";

            Value[11] = "1900-01-01";
            Value[12] = "0";

            // The row is written only by this procedure call, after every check above has passed.
            SQLProcedures.SelectProcedureArr("InsertFetchUpDel_LiborRate", Field, Type, Value);
            str = "alert('Successfully Saved'); parent.editwin.close();";
            System.Web.UI.ScriptManager.RegisterStartupScript(this, typeof(Page), this.UniqueID, str, true);
            return;

        }
        if (id != "Add")
        {
            // In edit mode, id goes to the opener script JavaScript-encoded, so quotes in it
            // cannot end the string.
            string FinalStr = "<script language='javascript'>window.opener.PopulateGrid('" + HttpUtility.JavaScriptStringEncode(id) + "');window.close();</script>";
            ClientScript.RegisterStartupScript(this.GetType(), "JScript", FinalStr);


            string str = "";

            // An edit needs an existing row with this date and currency. The lookup uses the
            // date-and-currency pair rather than id, which works because the date box was locked
            // in filldata.
            int validate = oDBEngine.getCount("Trans_Libor", "Libor_DateFrom='" + Convert.ToDateTime(DtAddRateDate.Value).ToString() + "' and Libor_CurFrom=" + SqlNumber(FromCurr));
            if (validate == 0)
            {
                str = "alert('This Combination does not Exist. !'); parent.editwin.close();";
                System.Web.UI.ScriptManager.RegisterStartupScript(this, typeof(Page), this.UniqueID, str, true);
                return;
            }



            String[] Field = new string[16];
            String[] Type = new string[16];
            String[] Value = new string[16];

            Field[0] = "Action";
            Type[0] = "V";
            // The edit call mirrors the insert layout, with the roles swapped: the Insert_* slots
            // get the fixed values and the Update_* slots carry the form data and the modifying
            // user.
            Value[0] = "Edit";


            Field[1] = "Insert_RateDate";
            Field[2] = "Insert_FromCurrency";
            Field[3] = "Insert_CreateUser";
            Field[4] = "Insert_CreateDateTime";
            Field[5] = "Insert_Rate";

            Type[1] = "D";
            Type[2] = "I";
            Type[3] = "I";
            Type[4] = "D";
            Type[5] = "DE";

            Value[1] = "1900-01-01";
            Value[2] = "0";
            Value[3] = "0";
            Value[4] = "1900-01-01";
            Value[5] = "0";


            Field[6] = "Update_RateDate";
            Field[7] = "Update_FromCurrency";
            Field[8] = "Update_ModifyUser";
            Field[9] = "Update_ModifyDateTime";
            Field[10] = "Update_Rate";

            Type[6] = "D";
            Type[7] = "I";
            Type[8] = "I";
            Type[9] = "D";
            Type[10] = "DE";

            Value[6] = Convert.ToDateTime(DtAddRateDate.Value).ToString();
            Value[7] = FromCurr;
            Value[8] = HttpContext.Current.Session["userid"].ToString();
            Value[9] = oDBEngine.GetDate().ToString();
            Value[10] = txtFXRate.Text;

            Field[11] = "Delete_RateDate";
            Field[12] = "Delete_FromCurrency";

            Type[11] = "D";
            Type[12] = "I";

            Value[11] = "1900-01-01";
            Value[12] = "0";

            SQLProcedures.SelectProcedureArr("InsertFetchUpDel_LiborRate", Field, Type, Value);
            str = "alert('Successfully Saved'); parent.editwin.close();";
            System.Web.UI.ScriptManager.RegisterStartupScript(this, typeof(Page), this.UniqueID, str, true);
        }



    }
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        // Closes the parent's edit window without saving.
        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript4", "<script>parent.editwin.close();</script>");
        return;
    }
}
