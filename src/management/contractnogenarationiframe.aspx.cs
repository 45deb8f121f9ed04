/*
 * Runs the contract-number stored procedure for the session's company, segment, last settlement
 * and financial year, then shows either an HTML summary or a numbered client alert. On the first
 * GET the page checks access, sets the date picker, and records in ViewState whether a brokerage
 * contract pattern 2, 3 or 4 applies on that date; it passes this flag and the exchange segment to
 * the client Page_Load script. Client selections come in through RaiseCallbackEvent, which writes
 * a reply into the data field that GetCallbackResult returns in the same request. Both buttons
 * call RunContractNumberGeneration, which fills the shared DataSet, keeps a copy in ViewState and
 * hands off to divdisplay or alertshow.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;
using BusinessLogicLayer;
using System.Data.SqlClient;
using System.Configuration;
using DevExpress.Web.ASPxEditors;

public partial class management_contractnogenarationiframe : System.Web.UI.Page, System.Web.UI.ICallbackEventHandler 
{
    DBEngine oDBEngine = new DBEngine(ConfigurationManager.AppSettings["DBConnectionDefault"]);
    Converter oconverter = new Converter();
    /// <summary>
    /// Shared result holder: RunContractNumberGeneration fills it, and divdisplay reloads it from
    /// ViewState before reading it.
    /// </summary>
    System.Data.DataSet ds = new System.Data.DataSet();

    /// <summary>
    /// Callback reply, formatted "kind~list". It is set only by RaiseCallbackEvent, so for
    /// ComboChange it stays null on this request's fresh page instance.
    /// </summary>
    string data;
    protected void Page_PreInit(object sender, EventArgs e)
    {
        // The access check runs only on the first request, not on postbacks or callbacks.
        if (!IsPostBack)
        {
            string path = HttpContext.Current.Request.Url.ToString();
            oDBEngine.Call_CheckPageaccessebility(path);
        }
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        if (HttpContext.Current.Session["userid"] == null)
        {
            // Only a SignOff() client call is queued here; the rest of Page_Load still runs and
            // still reads session values.
            Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
        }

        string cbReference = Page.ClientScript.GetCallbackEventReference(this, "arg", "ReceiveServerData", "context");
        // Wraps the framework callback call in CallServer(arg, context); the server reply is
        // delivered to the client function ReceiveServerData.
        string callbackScript = "function CallServer(arg, context){ " + cbReference + ";}";
        Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "CallServer", callbackScript, true);

        if (!IsPostBack)
        {
            date();
            // Must follow date(), because the pattern query reads dtfor.Value; its
            // ViewState["contract"] flag is then read by the startup script just below.
            configcontractpattern();


            ClientScriptManager cs = Page.ClientScript;
            cs.RegisterStartupScript(GetType(), "JScript",
                "<script language='javascript'>Page_Load('" + HttpContext.Current.Session["ExchangeSegmentID"] + "','" + ViewState["contract"].ToString().Trim() + "');</script>");

            // LastSettNo is read as a seven-character settlement number followed by a
            // one-character type suffix. Only the eighth character is used here, wrapped in single
            // quotes, so a suffix N becomes 'N'.
            HiddenField_SettType.Value = "'" + Session["LastSettNo"].ToString().Substring(7, 1) + "'";
            DataTable dt = oDBEngine.GetDataTable("tbl_master_segment", "seg_name"," seg_id=" + Session["userlastsegment"].ToString());
            // The date picker is locked when the segment name found for userlastsegment ends with
            // "CM"; only the first returned row is checked.
            if (dt.Rows[0][0].ToString().EndsWith("CM"))
                dtfor.Enabled = false;
            else
                dtfor.Enabled = true;
            
        }
    }



    #region ClientScript

    string System.Web.UI.ICallbackEventHandler.GetCallbackResult()
    {
        return data;
    }

    void System.Web.UI.ICallbackEventHandler.RaiseCallbackEvent(string eventArgument)
    {
        DataTable dt;
        // Expected format is "kind~item,item,...", with an optional third part holding the group
        // type for Group. Each item's fields are separated by ';'.
        string[] argParts = eventArgument.Split('~');
        string str = "";
        if (argParts[0] == "ComboChange")
        {
            return;
        }

        // Every kind except ComboChange needs a second part.
        string[] spDetails = argParts[1].Split(',');

        for (int i = 0; i < spDetails.Length; i++)
        {
            // Non-client kinds keep the first ';' field of each item, so "5;A,7;B" gives "5,7".
            // Clients keep only the text before the first '-' and quote it, so "C1-x;y,C2-z" gives
            // "'C1','C2'".
            if (argParts[0] != "Clients")
            {
                string[] val = spDetails[i].Split(';');
                if (str == "")
                {
                    str = val[0];
                }
                else
                {
                    str = str + "," + val[0];
                }
            }
            else
            {
                string[] val = spDetails[i].Split(';');
                string[] val1 = val[0].Split('-');

                if (str == "")
                {
                    str = "'" + val1[0] + "'";
                }
                else
                {
                    str = str + ",'" + val1[0] + "'";
                }
            }
        }

        if (argParts[0] == "ScripsExchange")
        {
            data = "ScripsExchange~" + str;
            return;
        }

        else if (argParts[0] == "Clients")
        {
            data = "Clients~" + str;
            return;
        }

        else if (argParts[0] == "Branch")
        {
            // Builds one string from the distinct contacts whose internal ID starts with CL and
            // whose branch is in the list. The coalesce joins IDs with ',' and the outer quotes
            // finish it, so CL1 and CL2 become 'CL1','CL2'. The reply reuses the Clients prefix,
            // so the client gets a list in the same form as a direct client pick.
            dt = oDBEngine.GetDataTable("declare @CustomerID varchar(max) select @CustomerID=coalesce(@CustomerID+''',''', '') + Convert(varchar,cnt_internalID) from (Select Distinct cnt_internalID from tbl_master_contact WHERE  cnt_internalId like 'CL%' and cnt_branchid in ( select * from dbo.fnSplitReturnTable('" + str.Replace("'", "''") + "',',') )) rr set @CustomerID=''''+@CustomerID+'''' select @CustomerID");

            data = "Clients~" + dt.Rows[0][0].ToString();
            return;
        }
        else if (argParts[0] == "Group")
        {

            // Same joined-ID query, but contacts are chosen by membership in tbl_trans_group for
            // the group type in argParts[2] and the group masters listed in str.
            dt = oDBEngine.GetDataTable("declare @CustomerID varchar(max) select @CustomerID=coalesce(@CustomerID+''',''', '') + Convert(varchar,cnt_internalID) from (Select Distinct cnt_internalID from tbl_master_contact WHERE   cnt_internalId like 'CL%' and cnt_internalid in (select grp_contactid from tbl_trans_group where grp_grouptype='" + argParts[2].Replace("'", "''") + "' and grp_groupmaster in (select * from dbo.fnSplitReturnTable('" + str.Replace("'", "''") + "',',')))) rr set @CustomerID=''''+@CustomerID+'''' select @CustomerID");

            data = "Clients~" + dt.Rows[0][0].ToString();

        }


    }

    #endregion


    #region Local

    private void date()
    {
        dtfor.EditFormatString = oconverter.GetDateFormat("Date");
        // For exchange segment IDs 1, 4 and 19, the date comes from the start of the last
        // settlement. Other segments use the server date with its time dropped.
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString() == "1" || HttpContext.Current.Session["ExchangeSegmentID"].ToString() == "4" || HttpContext.Current.Session["ExchangeSegmentID"].ToString() == "19")
        {

            // The last argument asks for one field; date[0,0] is the first returned value, so this
            // needs at least one matching settlement row.
            string[,] date = oDBEngine.GetFieldValue("Master_Settlements", "distinct cast(Settlements_StartDateTime as varchar)", "settlements_ExchangeSegmentId='" + HttpContext.Current.Session["ExchangeSegmentID"].ToString() + "' and settlements_number='" + Session["LastSettNo"].ToString().Substring(0, 7) + "' and settlements_TYPESUFFIX='" + Session["LastSettNo"].ToString().Substring(7, 1) + "' and settlements_finyear='" + Session["LastFinYear"].ToString().Trim() + "'", 1);

            litSettlementTypeCurrent.InnerText = "[ " + Session["LastSettNo"].ToString().Substring(7, 1)  + " ]";
            
                   
            // Only the text before any comma is converted to a date.
            string[] date1 = date[0, 0].Split(',');
            dtfor.Value = Convert.ToDateTime(date1[0]);
        }
        else
        {          
            dtfor.Value = Convert.ToDateTime(oDBEngine.GetDate().ToShortDateString());
        }
    }
    
    private void configcontractpattern()
    {
       // Matches rows whose From/Until range contains the picked date. Both ends are cut to whole
       // days through CONVERT style 106, and a missing Until date counts as 2100-01-01. The result
       // is limited to the session segment and company and to patterns 2, 3 and 4.
       System.Data.DataTable dtconfig= oDBEngine.GetDataTable("Config_BrokerageMain", "distinct BrokerageMain_ContractPattern", "cast('" + dtfor.Value + "' as datetime) between cast(CONVERT(VARCHAR(11),BrokerageMain_FromDate,106) as datetime) and cast(CONVERT(VARCHAR(11),isnull(BrokerageMain_UntilDate,'2100-01-01 00:00:00.000'),106) as datetime) and BrokerageMain_SegmentID='" + Convert.ToInt32(Session["usersegid"].ToString()) + "' and BrokerageMain_CompanyID='" + Session["LastCompany"].ToString() + "' and BrokerageMain_ContractPattern in(2,3,4)");

       if (dtconfig.Rows.Count > 0)
       {
           ViewState["contract"] = "YES";
       }
       else
       {
           ViewState["contract"] = "NO";
       }
    }


    #endregion

    protected void btnshow_Click(object sender, EventArgs e)
    {

        RunContractNumberGeneration();
                           
    }
   
        
    /// <summary>
    /// Shared by btnshow and btnremove; the mode comes from ddlGeneration and not from the button
    /// that was clicked.
    /// </summary>
    private void RunContractNumberGeneration()
    {      
        using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        {
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = con;


            cmd.CommandText = "[ContactNumberGenarationCHECKING]";
            cmd.CommandType = CommandType.StoredProcedure;

            cmd.Parameters.AddWithValue("@Companyid", Session["LastCompany"].ToString());
            cmd.Parameters.AddWithValue("@segment", Convert.ToInt32(Session["usersegid"].ToString()));
            // Only the seven-character settlement number is sent; the settlement type is always
            // "ALL".
            cmd.Parameters.AddWithValue("@settlementnom", Session["LastSettNo"].ToString().Substring(0, 7));
            cmd.Parameters.AddWithValue("@settlementtype", "ALL");
            cmd.Parameters.AddWithValue("@DATE", dtfor.Value);
            cmd.Parameters.AddWithValue("@CreateUser", HttpContext.Current.Session["userid"].ToString());
            cmd.Parameters.AddWithValue("@FINYEAR", HttpContext.Current.Session["LastFinYear"]);

            // Which "All" radio button applies depends on the group-by choice. If it is not
            // checked, HiddenField_Client's value is sent as it stands.
            if ((ddlGroupBy.SelectedItem.Value == "Clients") || (ddlGroupBy.SelectedItem.Value == "Branch"))
            {
                if (RadioBtnOtherGroupByAll.Checked == true)
                {
                    cmd.Parameters.AddWithValue("@clients", "ALL");
                }
                else
                {
                    cmd.Parameters.AddWithValue("@clients", HiddenField_Client.Value);
                }
            }
            else
            {
                if (RadioBtnGroupAll.Checked == true)
                {
                    cmd.Parameters.AddWithValue("@clients", "ALL");
                }
                else
                {
                    cmd.Parameters.AddWithValue("@clients", HiddenField_Client.Value);
                }
            }

            if (rdbScripAll.Checked == true)
            {
                cmd.Parameters.AddWithValue("@instrument", "ALL");
            }
            else
            {
                cmd.Parameters.AddWithValue("@instrument", HiddenField_ScripsExchange.Value);
            }
            cmd.Parameters.AddWithValue("@MasterSegment", HttpContext.Current.Session["ExchangeSegmentID"].ToString());
            if (chkreuse.Checked == true)
            {
                cmd.Parameters.AddWithValue("@REUSECHK", "CHK");
            }
            else
            {
                cmd.Parameters.AddWithValue("@REUSECHK", "UNCHK");
            }

            // Value 1 sends mode G and value 2 sends mode D; any other value adds no @Mode
            // parameter.
            if (ddlGeneration.SelectedValue == "1")
            {
                cmd.Parameters.AddWithValue("@Mode", "G");
            }
            else if (ddlGeneration.SelectedValue == "2")
            {
                cmd.Parameters.AddWithValue("@Mode", "D");
            }


            SqlDataAdapter da = new SqlDataAdapter();
            da.SelectCommand = cmd;
            // A timeout of 0 lets the procedure run with no time limit.
            cmd.CommandTimeout = 0;
            // Clears tables left from an earlier fill of the shared DataSet, so the table counts
            // below reflect this run only.
            ds.Reset();
            da.Fill(ds);
            da.Dispose();

            // Kept in ViewState so divdisplay can read it back, and so it survives into the page's
            // view state.
            ViewState["dataset"] = ds;
           
            if (ds != null)
            {
                // In mode 1 the layout depends on how many tables come back. With more than two
                // tables, table 2 holds CNTRSTATUS and table 1 the per-type rows; otherwise table
                // 1 holds the status and table 0 the rows. Status "0" with a first-row type other
                // than OTHER shows the grid, status "0" with OTHER raises alertshow(2), and any
                // other status raises alertshow(1).
                if (ddlGeneration.SelectedValue == "1")
                {
                    if (ds.Tables.Count > 2)
                    {
                        if( ( ds.Tables[2].Rows[0]["CNTRSTATUS"].ToString().Trim() == "0"))
                        {
                            if ((ds.Tables[1].Rows[0]["CNTRSettlementType"].ToString().Trim() != "OTHER"))
                            {
                                divdisplay();
                            }
                            else
                            {
                                ScriptManager.RegisterStartupScript(this, this.GetType(), "alertshow", "alertshow(2);", true);
                            }

                        }
                        else
                        {
                            ScriptManager.RegisterStartupScript(this, this.GetType(), "alertshow", "alertshow(1);", true);
                        }

                    }
                    else
                    {
                        if ((ds.Tables[1].Rows[0]["CNTRSTATUS"].ToString().Trim() == "0"))
                        {
                            if ((ds.Tables[0].Rows[0]["CNTRSettlementType"].ToString().Trim() != "OTHER"))
                            {
                                divdisplay();
                            }
                            else
                            {
                                ScriptManager.RegisterStartupScript(this, this.GetType(), "alertshow", "alertshow(2);", true);
                            }

                        }
                        else
                        {
                            ScriptManager.RegisterStartupScript(this, this.GetType(), "alertshow", "alertshow(1);", true);
                        }

                    }
                }
                else
                {
                    // Any mode other than 1 shows alertshow(3) and no grid.
                    ScriptManager.RegisterStartupScript(this, this.GetType(), "alertshow", "alertshow(3);", true);
                }




            }
        }
    }


    private void divdisplay()
    {
        ds = (System.Data.DataSet)ViewState["dataset"];
        string str;
        int i = 0;
        DataTable dtGridData;

        // Convert.ToChar(34) inserts a double quote, so the table gets border="1" and
        // class="gridcellleft".
        str = @"<table width=""100%"" border=" + Convert.ToChar(34) + "1" + Convert.ToChar(34) + " cellpadding=" + 0 + " cellspacing=" + "0" + " class=" + Convert.ToChar(34) + "gridcellleft" + Convert.ToChar(34) + ">";

        str += "<tr style=\"background-color:lavender ;text-align:left\">";
        str += "<td align=\"left\" colspan=3><b>ContractNote Number Generated For</b></td></tr>";

        str += "<tr style=\"background-color: #DBEEF3;\">";
        str += "<td align=\"center\" ><b>Sett. Type</b></td>";
        str += "<td align=\"center\" ><b>Total Cntr No.</b></td>";
        str += "<td align=\"center\" ><b>Cntr Range</b></td></tr>";

        // Picks the row table by the same table-count rule that RunContractNumberGeneration uses;
        // at least one row table is assumed.
        if (ds.Tables.Count > 2)
        {
            dtGridData = ds.Tables[1].Copy();
        }
        else
        {
            dtGridData = ds.Tables[0].Copy();
        }

        for (int j = 0; j < dtGridData.Rows.Count; j++)
        {
            // Rows are counted from 1, so the first row is White and the second #fff0f5.
            i++;
            str = str + "<tr style=\"background-color: " + GetRowColor(i) + " ;text-align:center\">";
            // Cell values are added to the HTML exactly as returned by the procedure.
            str = str + "<td align=\"left\">" + dtGridData.Rows[j]["CNTRSettlementType"].ToString() + "</td>";
            str = str + "<td align=\"left\">" + dtGridData.Rows[j]["TOTALNO"].ToString() + " </td>";
            str = str + "<td align=\"left\">" + dtGridData.Rows[j]["NORANGE"].ToString() + " </td>";
            str += "</tr>";
        }

        str += "</table>";

        display.InnerHtml = str;
        // The client display() function is queued after the HTML is set on the server-side display
        // element.
        ScriptManager.RegisterStartupScript(this, this.GetType(), "display", "display();", true);

    }




    protected string GetRowColor(int i)
    {
        // Even counts return lavender blush (#fff0f5) and odd counts return White, which gives
        // alternating row colours.
        if (i % 2 == 0)
            return "#fff0f5";
        else return "White";
    }
    protected void btnremove_Click(object sender, EventArgs e)
    {
        RunContractNumberGeneration();       
    }
    public void BindGroup()
    {
        // Lists each distinct group type once; when there are none, ddlGroup keeps its current
        // items.
        DataTable GroupDT = oDBEngine.GetDataTable("tbl_master_groupmaster", "distinct gpm_Type", null);
        if (GroupDT.Rows.Count > 0)
        {
            ddlGroup.DataSource = GroupDT;
            ddlGroup.DataTextField = "gpm_Type";
            ddlGroup.DataValueField = "gpm_Type";
            ddlGroup.DataBind();
            GroupDT.Dispose();
        }
    }
    protected void BtnGroup_Click(object sender, EventArgs e)
    {
        // Binds only when grouping by Group and HiddenField_Group is still blank; surrounding
        // spaces are ignored in both checks.
        if ((ddlGroupBy.SelectedItem.Value.Trim() == "Group") && (HiddenField_Group.Value.Trim() == ""))
        {
            BindGroup();
        }       
    }
}
