/*
 * Imports an uploaded margin or position file for the user's segment and company by saving it
 * twice, handing the second copy's path to a stored procedure chosen by cmbFileType, and then
 * deleting both copies. The three parallel arrays act as one shared parameter list: before each
 * call they are cleared, slots 0 to 5 are filled with name, type code and value, and they are
 * passed to SQLProcedures.SelectProcedureArr. For file type 1, a margin that already exists for
 * the file's date pauses the import behind a Yes/No prompt. The date and both paths then wait in
 * session until btnYes_Click finishes the import or btnNo_Click dismisses the prompt.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;
using System.IO;
using DevExpress.Web.ASPxClasses;
using DevExpress.Web.ASPxEditors;

public partial class management_Marginfoiframe : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    StringBuilder sb = new StringBuilder();
    public string[] InputName = new string[20];
    public string[] InputType = new string[20];
    public string[] InputValue = new string[20];
    DBEngine oDBEngine = new DBEngine(String.Empty);
    /// <summary>
    /// Holds the fields of the last line read from the uploaded file; only arr[0] is used, as the
    /// import date.
    /// </summary>
    private string[] arr;
    /// <summary>
    /// Full path of the copy under the SaveCSVsql setting; this is the FilePath value sent to every
    /// procedure.
    /// </summary>
    private string path;
    private string UploadPath;

    /// <summary>
    /// Runs the page access check against the full request URL on first load only; postbacks skip
    /// it.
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
        // A missing userid only queues the client SignOff script; the rest of Page_Load still
        // runs.
        if (System.Web.HttpContext.Current.Session["userid"] == null)
        {
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
        }

        // Queued on every request, including postbacks, so the client-side Page_Load runs after
        // each round trip.
        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "pageload", "<script>Page_Load();</script>");

        // First load hides the Yes/No prompt and sets cmbDate to the value from
        // oDBEngine.GetDate(); cmbDate is the date sent for file types 4 and 6.
        if (!IsPostBack)
        {
            lblYesNo.Text = "";
            trYesNo.Style["display"] = "none";
            cmbDate.Value = oDBEngine.GetDate();
        }
    }
    /// <summary>
    /// Array.Clear with a length of Length - 1 resets slots 0 to 18 of each array and leaves slot
    /// 19 as it was. Callers here use only slots 0 to 5, so each fill starts with no value left in
    /// those slots from the previous call.
    /// </summary>
    public void ClearArray()
    {
        Array.Clear(InputName, 0, InputName.Length - 1);
        Array.Clear(InputType, 0, InputType.Length - 1);
        Array.Clear(InputValue, 0, InputValue.Length - 1);

    }

    /// <summary>
    /// Second half of the type 1 import, reached when the user confirms the prompt. It reuses the
    /// TmpDate, path and UploadPath values that BtnSave_Click stored in session. Without a session
    /// userid it returns without doing anything.
    /// </summary>
    protected void btnYes_Click(object sender, EventArgs e)
    {
        if (Session["userid"] == null)
        {
            return;
        }
        // The company id here comes from tbl_trans_LastSegment for the session's userlastsegment,
        // taking the first row's first column, instead of the LastCompany session value that
        // BtnSave_Click uses.
        string[,] companyid = oDBEngine.GetFieldValue(" tbl_trans_LastSegment ", "ls_lastCompany", "ls_lastSegment='" + Session["userlastsegment"].ToString().Trim() + "'", 1);

        // The Delete_Margin_ByDate call is made before the InsertMarginFODataCSV call, and both
        // receive the same date, user, segment, company and file path. Whatever the first call
        // removes for that date is therefore gone before the second call loads the file.
        ClearArray();
        InputName[0] = "Module";         InputName[1] = "Date";         InputName[2] = "ModifyUser";        InputName[3] = "ExcSegmt";        InputName[4] = "ExchangeTrades_CompanyID";        InputName[5] = "FilePath";
        InputType[0] = "V";         InputType[1] = "D";        InputType[2] = "I";        InputType[3] = "I";        InputType[4] = "C";        InputType[5] = "V";
        InputValue[0] = "Delete_Margin_ByDate"; InputValue[1] = Session["TmpDate"].ToString(); InputValue[2] = Session["userid"].ToString(); InputValue[3] = Session["usersegid"].ToString(); InputValue[4] = companyid[0, 0]; InputValue[5] = Session["path"].ToString();
        SQLProcedures.SelectProcedureArr("SP_INSUP_MarginFOCSV", InputName, InputType, InputValue);

        ClearArray();        InputName[0] = "Module";         InputName[1] = "Date";         InputName[2] = "ModifyUser";        InputName[3] = "ExcSegmt";        InputName[4] = "ExchangeTrades_CompanyID";        InputName[5] = "FilePath";
        InputType[0] = "V";         InputType[1] = "D";        InputType[2] = "I";        InputType[3] = "I";        InputType[4] = "C";        InputType[5] = "V";
        InputValue[0] = "InsertMarginFODataCSV"; InputValue[1] = Session["TmpDate"].ToString(); InputValue[2] = Session["userid"].ToString(); InputValue[3] = Session["usersegid"].ToString(); InputValue[4] = companyid[0, 0]; InputValue[5] = Session["path"].ToString();
        SQLProcedures.SelectProcedureArr("SP_INSUP_MarginFOCSV", InputName, InputType, InputValue);

        // Hides the prompt row again once both calls have returned.
        lblYesNo.Text = "";
        trYesNo.Style["display"] = "none";

        importstatus.Text = "File Successfully Uploaded<br>";
        importstatus.ForeColor = System.Drawing.Color.DarkGreen;

        //========= Remove File Started 
        if (File.Exists(Session["path"].ToString()))
        {
            // Both copies are deleted only after both procedure calls have returned, because the
            // procedures were given the path of the SaveCSVsql copy.
            File.Delete(Session["path"].ToString());
        }

        if (File.Exists(Session["UploadPath"].ToString()))
        {
            File.Delete(Session["UploadPath"].ToString());
        }
        //========= Remove File Ended
        Session.Remove("TmpDate");
        // Removing these keys ends the pending import; they are set again only by the next
        // BtnSave_Click.
        Session.Remove("path");
        Session.Remove("UploadPath");
    }
    /// <summary>
    /// Saves the posted file, reads its date, and then runs the import branch that matches
    /// cmbFileType. At most one branch runs, since each compares SelectedValue to a different
    /// value. Any exception in these steps lands in the catch and is shown in importstatus; this
    /// includes a missing session value or an empty file.
    /// </summary>
    protected void BtnSave_Click(object sender, EventArgs e)
    {
        try
        {
            String SourceFile = System.IO.Path.GetFullPath(OFDSelectFile.PostedFile.FileName);
            // FileName keeps only the name part of the client's file name. It names the SaveCSVsql
            // copy and appears in the success message.
            String FileName = System.IO.Path.GetFileName(OFDSelectFile.PostedFile.FileName);

            // First copy: a new GUID in N format plus .tmp, under the SaveCSV folder mapped to a
            // server path, so each upload gets its own name. This local variable hides the
            // UploadPath field.
            string UploadPath = Server.MapPath(System.Configuration.ConfigurationManager.AppSettings["SaveCSV"].ToString() + Guid.NewGuid().ToString("N") + ".tmp");
            OFDSelectFile.PostedFile.SaveAs(UploadPath);
            FileInfo file = new FileInfo(UploadPath);

            path = System.IO.Path.Combine(System.Configuration.ConfigurationManager.AppSettings["SaveCSVsql"], FileName);

            // Both paths go to session before any import runs, so btnYes_Click can find the files
            // after the type 1 prompt.
            Session["path"] = path;
            Session["UploadPath"] = UploadPath;

            // The overwrite flag is true, so a file already stored under that name in the
            // SaveCSVsql folder is replaced.
            File.Copy(UploadPath, path, true);

            string TmpData;
            // Each ReadLine replaces arr, so after the loop arr holds the fields of the last line
            // only; for a last line of " A ,B" TmpDate becomes "A". An empty file leaves arr null,
            // and arr[0] then throws into the catch.
            using (StreamReader sr = new StreamReader(file.ToString()))
            {
                while ((TmpData = sr.ReadLine()) != null)
                {
                    arr = TmpData.Split(',');
                }
            }
            // TmpDate is stored for every file type, but only the type 1 calls and btnYes_Click
            // send it.
            Session["TmpDate"] = arr[0].Trim();

            if (cmbFileType.SelectedValue == "1")
            {
                if (Session["userid"] != null)
                {
                    ClearArray();
                    InputName[0] = "Module";                    InputName[1] = "Date";                    InputName[2] = "ModifyUser";                    InputName[3] = "ExcSegmt";                    InputName[4] = "ExchangeTrades_CompanyID";                    InputName[5] = "FilePath";
                    InputType[0] = "V";                    InputType[1] = "D";                    InputType[2] = "I";                    InputType[3] = "I";                    InputType[4] = "C";                    InputType[5] = "V";
                    InputValue[0] = "Select_Margin_ByDate"; InputValue[1] = Session["TmpDate"].ToString(); InputValue[2] = Session["userid"].ToString(); InputValue[3] = System.Web.HttpContext.Current.Session["usersegid"].ToString().Trim(); InputValue[4] = System.Web.HttpContext.Current.Session["LastCompany"].ToString().Trim(); InputValue[5] = path.Trim();
                    // Select_Margin_ByDate serves only as a check: any returned row means data for
                    // TmpDate already exists, and the import then waits for the Yes/No prompt
                    // instead of inserting.
                    DataTable dt = SQLProcedures.SelectProcedureArr("SP_INSUP_MarginFOCSV", InputName, InputType, InputValue);

                    if (dt.Rows.Count > 0)  //=== If Dateid exists
                    {
                        lblYesNo.Text = "";
                        // Showing trYesNo leaves both saved files and the session keys in place
                        // for btnYes_Click. importstatus is only recoloured here; its text is not
                        // set.
                        trYesNo.Style["display"] = "";
                        lblYesNo.Text = "Margin For Date Already Exists ! Import Again?";
                        importstatus.ForeColor = System.Drawing.Color.Red;

                    }
                    else
                    {
                        // When no rows came back, the insert runs at once with the same parameters
                        // that btnYes_Click uses, but without the delete call.
                        ClearArray();                        InputName[0] = "Module";                         InputName[1] = "Date";                         InputName[2] = "ModifyUser";                        InputName[3] = "ExcSegmt";                        InputName[4] = "ExchangeTrades_CompanyID";                        InputName[5] = "FilePath";
                        InputType[0] = "V";                         InputType[1] = "D";                        InputType[2] = "I";                        InputType[3] = "I";                        InputType[4] = "C";                        InputType[5] = "V";
                        InputValue[0] = "InsertMarginFODataCSV"; InputValue[1] = Session["TmpDate"].ToString(); InputValue[2] = Session["userid"].ToString(); InputValue[3] = System.Web.HttpContext.Current.Session["usersegid"].ToString().Trim(); InputValue[4] = System.Web.HttpContext.Current.Session["LastCompany"].ToString().Trim(); InputValue[5] = path.Trim();
                        SQLProcedures.SelectProcedureArr("SP_INSUP_MarginFOCSV", InputName, InputType, InputValue);
                        importstatus.Text = "File " + FileName + " Successfully Uploaded<br>";
                        importstatus.ForeColor = System.Drawing.Color.DarkGreen;

                        //========= Remove File Started 
                        if (File.Exists(UploadPath))
                        {
                            // In type 1, cleanup runs only in this branch; the prompt branch keeps
                            // the files for btnYes_Click.
                            File.Delete(UploadPath);
                        }
                        if (File.Exists(path))
                        {
                            File.Delete(path);
                        }
                        //========= Remove File Ended
                    }
                }
            }
            // -------  Adhoc CSV
            if (cmbFileType.SelectedValue == "2")
            {
                if (Session["userid"] != null)
                {
                    ClearArray();
                    // Type 2 uses a different parameter layout: FilePath goes in slot 1 and Adhoc
                    // in slot 5, and the company parameter is named ComExchangeTrades_CompanyID.
                    InputName[0] = "Module";                    InputName[1] = "FilePath";                    InputName[2] = "ModifyUser";                    InputName[3] = "ExcSegmt";                    InputName[4] = "ComExchangeTrades_CompanyID";                    InputName[5] = "Adhoc";
                    InputType[0] = "V";                    InputType[1] = "V";                    InputType[2] = "I";                    InputType[3] = "I";                    InputType[4] = "C";                    InputType[5] = "V";
                    InputValue[0] = "InsertExportPosition"; InputValue[1] = path.Trim(); InputValue[2] = Session["userid"].ToString(); InputValue[3] = System.Web.HttpContext.Current.Session["usersegid"].ToString().Trim(); InputValue[4] = System.Web.HttpContext.Current.Session["LastCompany"].ToString().Trim();

                    // A blank txtAdhoc is sent as "0"; any other text is passed unchanged as a V
                    // value.
                    if (txtAdhoc.Text != "")
                    {
                        InputValue[5] = txtAdhoc.Text;
                    }
                    else
                    {
                        InputValue[5] = "0";
                    }

                    SQLProcedures.SelectProcedureArr("[SP_INSUP_ExportPosition]", InputName, InputType, InputValue);

                    importstatus.Text = "File " + FileName + " Successfully Uploaded<br>";
                    importstatus.ForeColor = System.Drawing.Color.DarkGreen;

                    //========= Remove File Started 
                    if (File.Exists(UploadPath))
                    {
                        File.Delete(UploadPath);
                    }
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }
                    //========= Remove File Ended
                }
            }

            // -------------------  SPAN FILE BSE
            if (cmbFileType.SelectedValue == "3")
            {
                if (Session["userid"] != null)
                {
                    ClearArray();

                    InputName[0] = "Module";                    InputName[1] = "FilePath";                    InputName[2] = "ModifyUser";                    InputName[3] = "ExcSegmt";                    InputName[4] = "ComExchangeTrades_CompanyID";                    InputName[5] = "Adhoc";
                    InputType[0] = "V";                    InputType[1] = "V";                    InputType[2] = "I";                    InputType[3] = "I";                    InputType[4] = "C";                    InputType[5] = "V";
                    // Uses the same parameter layout as type 2, but with module InsertSpanMargin
                    // and the Import_SpanMarginFO procedure.
                    InputValue[0] = "InsertSpanMargin";     InputValue[1] = path.Trim(); InputValue[2] = Session["userid"].ToString(); InputValue[3] = System.Web.HttpContext.Current.Session["usersegid"].ToString().Trim(); InputValue[4] = System.Web.HttpContext.Current.Session["LastCompany"].ToString().Trim();

                    if (txtAdhoc.Text != "")
                    {
                        InputValue[5] = txtAdhoc.Text;
                    }
                    else
                    {
                        InputValue[5] = "0";
                    }

                    SQLProcedures.SelectProcedureArr("[Import_SpanMarginFO]", InputName, InputType, InputValue);
                    importstatus.Text = "File " + FileName + " Successfully Uploaded<br>";
                    importstatus.ForeColor = System.Drawing.Color.DarkGreen;

                    //========= Remove File Started 
                    if (File.Exists(UploadPath))
                    {
                        File.Delete(UploadPath);
                    }
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }
                    //========= Remove File Ended
                }
            }



            // -------------------  NSE SPAN F&O

            if (cmbFileType.SelectedValue == "5")
            {
                if (Session["userid"] != null)
                {
                    ClearArray();

                    // Types 5 and 7 fill only slots 0 to 4, so no date or adhoc value is sent.
                    InputName[0] = "Module";                    InputName[1] = "FilePath";                    InputName[2] = "ModifyUser";                    InputName[3] = "ExcSegmt";                    InputName[4] = "ExchangeTrades_CompanyID";
                    InputType[0] = "V";                    InputType[1] = "V";                    InputType[2] = "I";                    InputType[3] = "I";                    InputType[4] = "C";
                    InputValue[0] = "UpdateMarginFOData";   InputValue[1] = path.Trim(); InputValue[2] = Session["userid"].ToString(); InputValue[3] = System.Web.HttpContext.Current.Session["usersegid"].ToString().Trim(); InputValue[4] = System.Web.HttpContext.Current.Session["LastCompany"].ToString().Trim();

                    SQLProcedures.SelectProcedureArr("[Import_NSEFO_MG17]", InputName, InputType, InputValue);

                    importstatus.Text = "File " + FileName + " Successfully Uploaded<br>";
                    importstatus.ForeColor = System.Drawing.Color.DarkGreen;

                    //========= Remove File Started 
                    if (File.Exists(UploadPath))
                    {
                        File.Delete(UploadPath);
                    }
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }
                    //========= Remove File Ended
                }
            }

            // -----------------    MARGIN FP  NSE F&O   UDIFF

            if (cmbFileType.SelectedValue == "7")
            {
                if (Session["userid"] != null)
                {
                    ClearArray();

                    InputName[0] = "Module";                    InputName[1] = "FilePath";                    InputName[2] = "ModifyUser";                    InputName[3] = "ExcSegmt";                    InputName[4] = "ExchangeTrades_CompanyID";
                    InputType[0] = "V";                    InputType[1] = "V";                    InputType[2] = "I";                    InputType[3] = "I";                    InputType[4] = "C";
                    InputValue[0] = "UpdateMarginFOData";   InputValue[1] = path.Trim(); InputValue[2] = Session["userid"].ToString(); InputValue[3] = System.Web.HttpContext.Current.Session["usersegid"].ToString().Trim(); InputValue[4] = System.Web.HttpContext.Current.Session["LastCompany"].ToString().Trim();

                    // Type 7 sends the same five values as type 5; only the procedure name
                    // differs.
                    SQLProcedures.SelectProcedureArr("[UDIFF_NSEFO_Margin]", InputName, InputType, InputValue);

                    importstatus.Text = "File " + FileName + " Successfully Uploaded<br>";
                    importstatus.ForeColor = System.Drawing.Color.DarkGreen;

                    //========= Remove File Started 
                    if (File.Exists(UploadPath))
                    {
                        File.Delete(UploadPath);
                    }
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }
                    //========= Remove File Ended
                }
            }

            // ----------- SAPN MARGIN FO PROTECTOR  ----------------

            if (cmbFileType.SelectedValue == "4")
            {
                if (Session["userid"] != null)
                {
                    ClearArray();

                    InputName[0] = "Module";                    InputName[1] = "FilePath";                    InputName[2] = "ModifyUser";                    InputName[3] = "ExcSegmt";                    InputName[4] = "ComExchangeTrades_CompanyID";                    InputName[5] = "Date";
                    InputType[0] = "V";                    InputType[1] = "V";                    InputType[2] = "I";                    InputType[3] = "I";                    InputType[4] = "C";                    InputType[5] = "D";
                    // Types 4 and 6 send the date chosen in cmbDate, formatted as yyyy-MM-dd,
                    // instead of the date read from the file.
                    InputValue[0] = "InsertExportPosition"; InputValue[1] = path.Trim(); InputValue[2] = Session["userid"].ToString(); InputValue[3] = System.Web.HttpContext.Current.Session["usersegid"].ToString().Trim(); InputValue[4] = System.Web.HttpContext.Current.Session["LastCompany"].ToString().Trim(); InputValue[5] = cmbDate.Date.ToString("yyyy-MM-dd");

                    SQLProcedures.SelectProcedureArr("[Import_ProtectorMarginFile]", InputName, InputType, InputValue);

                    importstatus.Text = "File " + FileName + " Successfully Uploaded<br>";
                    importstatus.ForeColor = System.Drawing.Color.DarkGreen;

                    //========= Remove File Started 
                    if (File.Exists(UploadPath))
                    {
                        File.Delete(UploadPath);
                    }
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }
                    //========= Remove File Ended
                }

                // Shows trMarginDate again after the postback for type 4; this runs even when the
                // userid check fails.
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "showdatejs", "<script>Show('trMarginDate');</script>");
            }

            // ----------------------- Peak Margin --------------------

            if (cmbFileType.SelectedValue == "6")
            {
                if (Session["userid"] != null)
                {
                    ClearArray();

                    InputName[0] = "Module";                    InputName[1] = "FilePath";                    InputName[2] = "ModifyUser";                    InputName[3] = "ExcSegmt";                    InputName[4] = "ComExchangeTrades_CompanyID";                    InputName[5] = "Date";
                    InputType[0] = "V";                    InputType[1] = "V";                    InputType[2] = "I";                    InputType[3] = "I";                    InputType[4] = "C";                    InputType[5] = "D";
                    InputValue[0] = "InsertMarginFODataCSV"; InputValue[1] = path.Trim(); InputValue[2] = Session["userid"].ToString(); InputValue[3] = System.Web.HttpContext.Current.Session["usersegid"].ToString().Trim(); InputValue[4] = System.Web.HttpContext.Current.Session["LastCompany"].ToString().Trim(); InputValue[5] = cmbDate.Date.ToString("yyyy-MM-dd");

                    SQLProcedures.SelectProcedureArr("[Import_ProtectorPeakMarginFile]", InputName, InputType, InputValue);

                    importstatus.Text = "File " + FileName + " Successfully Uploaded<br>";
                    importstatus.ForeColor = System.Drawing.Color.DarkGreen;

                    //========= Remove File Started 
                    if (File.Exists(UploadPath))
                    {
                        File.Delete(UploadPath);
                    }
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }
                    //========= Remove File Ended
                }

                // Type 6 shows the same date row again, also regardless of the userid check.
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "showdatejs", "<script>Show('trMarginDate');</script>");
            }

        }
        catch (Exception ex)
        {
            // ex.Message is written into the label before the fixed error text.
            importstatus.Text = ex.Message + "<br>";
            importstatus.Text += "Error importing. Please try again";
            importstatus.ForeColor = System.Drawing.Color.Red;
            // On failure, only type 4 shows the date row again; type 6 does not.
            if (cmbFileType.SelectedValue == "4")
            {
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "showdatejs", "<script>Show('trMarginDate');</script>");
            }

        }
    }
    /// <summary>
    /// Cancels the prompt by clearing the labels and hiding trYesNo. The saved files and session
    /// keys from BtnSave_Click are left as they are.
    /// </summary>
    protected void btnNo_Click(object sender, EventArgs e)
    {
        importstatus.Text = "";
        lblYesNo.Text = "";
        trYesNo.Style["display"] = "none";
    }
}
