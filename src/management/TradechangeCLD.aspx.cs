/*
 * Exports trade-change rows for the chosen trade date to a comma-separated file, records the file,
 * and later lets the same user download it under a name they may have edited. Generate_Click runs
 * ExportTradeChange. That method fills the session-held export DataSet from Sp_TradeChangeExport,
 * builds the file name from tables 0 and 3, writes every table except the last two under
 * ExportFiles/CLD, and inserts a Trans_ExportFiles row. Download_Click reads the same session
 * state to find that row, rewrite the file, rename the row and stamp the trades in table 2. It
 * then calls StreamExportFile. A Download works only after a Generate in the same session.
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
using System.IO;
using System.Data.SqlClient;


public partial class management_TradechangeCLD : System.Web.UI.Page
{
    /// <summary>
    /// Used here for the page-access check, the server date and the Trans_ExportFiles reads and
    /// writes.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(ConfigurationManager.AppSettings["DBConnectionDefault"]);
    Converter oconverter = new Converter();
    /// <summary>
    /// Filled by date() with the server date in many formats; only element 2 is read.
    /// </summary>
    string[] dateFormats;
    /// <summary>
    /// The file name, paths and export data of a Generate are kept in the user's session for the
    /// same user's Download.
    /// </summary>
    string filename { get { return (string)Session["cldfilename"]; } set { Session["cldfilename"] = value; } }
    string path { get { return (string)Session["cldpath"]; } set { Session["cldpath"] = value; } }
    /// <summary>
    /// A plain field, so it lasts one request; Download_Click sets it from the matching
    /// Trans_ExportFiles row before using it.
    /// </summary>
    string id;
    string savefilepath { get { return (string)Session["cldsavefilepath"]; } set { Session["cldsavefilepath"] = value; } }
    /// <summary>
    /// Name and relative path read back from the record in Download_Click; StreamExportFile uses
    /// them for the download header and the file location.
    /// </summary>
    string idfilename = string.Empty;
    string idfilepath = string.Empty;
    protected void Page_PreInit(object sender, EventArgs e)
    {
        // The access check runs on the first request only, not on postbacks.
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
        Page.ClientScript.RegisterStartupScript(this.GetType(), "pageload", "<script>Page_Load();</script>");
        // The date is set only on first load, so the date the user picked survives postbacks.
        if (!IsPostBack)
        {
            date();
        }

    }

    /// <summary>
    /// The user's last export, kept in the session; Reset clears it before each fill.
    /// </summary>
    private DataSet dsexport { get { return (DataSet)(Session["cldexport"] ?? (Session["cldexport"] = new DataSet())); } }
    private void date()
    {

        dtFor.EditFormatString = oconverter.GetDateFormat("Date");
        // dtFor defaults to the server's current date: the date is turned into its format strings
        // and element 2 is parsed back.
        dateFormats = oDBEngine.GetDate().GetDateTimeFormats();
        dtFor.Value = Convert.ToDateTime(dateFormats[2]);

    }
    private void ExportTradeChange()
    {

        string strConn = ConfigurationSettings.AppSettings["DBConnectionDefault"];

        using (SqlConnection dConn = new SqlConnection(strConn))
        {
            dConn.Open();

            using (SqlCommand dCmd = new SqlCommand("Sp_TradeChangeExport", dConn))
            {
                dCmd.CommandType = CommandType.StoredProcedure;
                // Requires LastCompany and usersegid in session; usersegid must parse as an
                // integer.
                dCmd.Parameters.AddWithValue("@Company", Session["LastCompany"].ToString());
                dCmd.Parameters.AddWithValue("@Tradedate", dtFor.Value);
                dCmd.Parameters.AddWithValue("@segment", Convert.ToInt32(Session["usersegid"].ToString()));

                using (SqlDataAdapter daexport = new SqlDataAdapter(dCmd))
                {
                    // Reset drops the previous export's tables so Fill starts again at Tables[0],
                    // in the order the procedure returns its result sets.
                    dsexport.Reset();

                    daexport.Fill(dsexport);
                }

            }

        }

        // Rows in table 1 decide whether anything is exported. The name uses the first rows of
        // tables 0 and 3. For example, TMCODE "X", filedate "D" and filecode "E" give "X_CLDD.E".
        if (dsexport.Tables[1].Rows.Count > 0)
        {
            filename = dsexport.Tables[0].Rows[0]["TMCODE"].ToString() + "_CLD" + dsexport.Tables[3].Rows[0]["filedate"].ToString() + "." + dsexport.Tables[3].Rows[0]["filecode"].ToString();
            ScriptManager.RegisterStartupScript(this, this.GetType(), "fnalertshow", "alertshow();", true);

            txtname.Text = filename;

            // The relative path goes into the record and the physical path is used for writing.
            // Both end with userid and filedatetime, so "X_CLDD.E" for user "u1" at "T" is stored
            // as "X_CLDD.E_u1_T".
            savefilepath = "ExportFiles/CLD/" + txtname.Text + '_' + HttpContext.Current.Session["userid"].ToString() + '_' + dsexport.Tables[3].Rows[0]["filedatetime"].ToString();

            path = Server.MapPath("../ExportFiles/CLD/") + filename + '_' + HttpContext.Current.Session["userid"].ToString() + '_' + dsexport.Tables[3].Rows[0]["filedatetime"].ToString();

            // Both folder levels are created if missing, because StreamWriter cannot create
            // directories.
            if (!System.IO.Directory.Exists(Server.MapPath("../ExportFiles")))
            {
                System.IO.Directory.CreateDirectory(Server.MapPath("../ExportFiles"));
            }

            if (!System.IO.Directory.Exists(Server.MapPath("../ExportFiles/CLD")))
            {
                System.IO.Directory.CreateDirectory(Server.MapPath("../ExportFiles/CLD"));
            }

            // false overwrites any existing file of the same name.
            using (StreamWriter sw = new StreamWriter(path, false))
            {

                // The last two tables are not written; with four result sets, these are table 2
                // (trade ids) and table 3 (file-name parts).
                for (int j = 0; j < dsexport.Tables.Count - 2; j++)
                {
                    int numColumns = dsexport.Tables[j].Columns.Count;
                    foreach (DataRow dr in dsexport.Tables[j].Rows)
                    {
                        for (int i = 0; i < numColumns; i++)
                        {
                            // A null column writes an empty field, with its comma.
                            if (!Convert.IsDBNull(dr[i]))
                            {
                                // The last column gets no trailing comma, so each line has exactly
                                // numColumns - 1 commas.
                                if (i == (numColumns - 1))
                                {
                                    sw.Write(dr[i]);
                                }
                                else
                                {
                                    sw.Write(dr[i] + ",");
                                }
                            }
                            else if (i != (numColumns - 1)) sw.Write(",");

                        }
                        sw.Write(sw.NewLine);
                    }
                }
            }

            // Quotes in text values are doubled. Download_Click finds this row by matching these
            // same values, including the server's short date.
            oDBEngine.InsurtFieldValue("Trans_ExportFiles", "ExportFiles_Segment,ExportFiles_Type,ExportFiles_Name,ExportFiles_Path,ExportFiles_CreateUser,ExportFiles_CreateDateTime", "'" + Convert.ToInt32(Session["usersegid"].ToString()) + "','CLD','" + txtname.Text.Replace("'", "''") + "','" + savefilepath.Replace("'", "''") + "','" + Session["userid"].ToString().Replace("'", "''") + "','" + oDBEngine.GetDate().ToShortDateString() + "'");
        }
        else
        {
            // When table 1 is empty, no file or record is written and the client norecord script
            // runs.
            ScriptManager.RegisterStartupScript(this, this.GetType(), "norecord", "norecord();", true);
        }

    }
    protected void Generate_Click(object sender, EventArgs e)
    {

        ExportTradeChange();

    }
    /// <summary>
    /// The user may have edited txtname after Generate. The file is written again under the new
    /// name, the record is renamed, the trades are marked, and then the file is streamed. Nothing
    /// is done when this session has generated no file, or when the name is shorter than two
    /// characters.
    /// </summary>
    protected void Download_Click(object sender, EventArgs e)
    {
        // The two-character minimum also lets the trade stamp below take the name's last two
        // characters.
        if (path == null || txtname.Text.Length < 2)
        {
            return;
        }
        // The lookup matches every value Generate wrote, including today's short date. A download
        // on a later day than its Generate finds no row, and id is left unset.
        DataTable idtable = oDBEngine.GetDataTable("Trans_ExportFiles", "ExportFiles_ID", "ExportFiles_Segment='" + Convert.ToInt32(Session["usersegid"].ToString()) + "' and ExportFiles_Type='CLD'  and ExportFiles_Name='" + (filename ?? string.Empty).Replace("'", "''") + "' and ExportFiles_Path='" + (savefilepath ?? string.Empty).Replace("'", "''") + "' and ExportFiles_CreateUser='" + Session["userid"].ToString().Replace("'", "''") + "' and ExportFiles_CreateDateTime='" + oDBEngine.GetDate().ToShortDateString() + "'");

        if (idtable.Rows.Count > 0)
        {
            id = idtable.Rows[0][0].ToString();
        }

        // The new relative path keeps the userid and filedatetime suffix and swaps in the edited
        // name.
        string newsavefilepath = "ExportFiles/CLD/" + txtname.Text + '_' + HttpContext.Current.Session["userid"].ToString() + '_' + dsexport.Tables[3].Rows[0]["filedatetime"].ToString();
        // The export folder gets a trailing separator, so the prefix test below cannot match a
        // sibling folder whose name starts the same way.
        string exportFolder = Path.GetFullPath(Server.MapPath("../ExportFiles/CLD/"));
        if (!exportFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
        {
            exportFolder += Path.DirectorySeparatorChar;
        }
        string newPath = Path.GetFullPath(exportFolder + txtname.Text + '_' + HttpContext.Current.Session["userid"].ToString() + '_' + dsexport.Tables[3].Rows[0]["filedatetime"].ToString());
        // If the resolved path leaves the export folder, the method returns before deleting,
        // renaming or writing anything.
        if (!newPath.StartsWith(exportFolder, StringComparison.OrdinalIgnoreCase))
        {
            return;
        }

        // The old file is deleted before the new one is written, so a rename leaves one file; an
        // unchanged name is deleted and then rewritten.
        System.IO.File.Delete(path);
        path = newPath;

        oDBEngine.SetFieldValue("Trans_ExportFiles", " ExportFiles_Name='" + txtname.Text.Replace("'", "''") + "',ExportFiles_Path='" + newsavefilepath.Replace("'", "''") + "'", "ExportFiles_ID='" + id + "'");

        // Same comma-separated layout as ExportTradeChange, rebuilt from the session DataSet, so
        // the content matches the Generate.
        using (StreamWriter sw = new StreamWriter(path, false))
        {

            for (int j = 0; j < dsexport.Tables.Count - 2; j++)
            {
                int numColumns = dsexport.Tables[j].Columns.Count;
                foreach (DataRow dr in dsexport.Tables[j].Rows)
                {
                    for (int i = 0; i < numColumns; i++)
                    {
                        if (!Convert.IsDBNull(dr[i]))
                        {
                            if (i == (numColumns - 1))
                            {
                                sw.Write(dr[i]);
                            }
                            else
                            {
                                sw.Write(dr[i] + ",");
                            }
                        }
                        else if (i != (numColumns - 1)) sw.Write(",");

                    }
                    sw.Write(sw.NewLine);
                }
            }
        }

        // Reads back the stored name and path for StreamExportFile; with no row, idfilename and
        // idfilepath stay empty.
        DataTable idtable1 = oDBEngine.GetDataTable("Trans_ExportFiles", "ExportFiles_Name,ExportFiles_Path", "ExportFiles_Segment='" + Convert.ToInt32(Session["usersegid"].ToString()) + "' and ExportFiles_Type='CLD' and ExportFiles_CreateUser='" + Session["userid"].ToString().Replace("'", "''") + "' and ExportFiles_ID='" + id + "'");
        if (idtable1.Rows.Count > 0)
        {
            idfilename = idtable1.Rows[0][0].ToString();
            idfilepath = idtable1.Rows[0][1].ToString();
        }

        // Stamps each trade in table 2 with the last two characters of the file name.
        for (int i = 0; i < dsexport.Tables[2].Rows.Count; i++)
        {
            // For example, a name ending in "12" stores "12" for every trade id in table 2.
            oDBEngine.SetFieldValue("trans_exchangetrades", "exchangetrades_tradechangeacceptedbyexchange='" + txtname.Text.Substring(txtname.Text.Length - 2, 2).Replace("'", "''") + "' ", "exchangetrades_id='" + dsexport.Tables[2].Rows[i]["exchangetrades_id"].ToString().Replace("'", "''") + "'");
        }

        StreamExportFile();

    }

    protected void StreamExportFile()
    {

        // The stored path is relative to the folder one level above this page, where
        // ExportTradeChange wrote the file.
        string idpath = Server.MapPath(@"..\" + idfilepath);

        System.IO.FileInfo file = new System.IO.FileInfo(idpath);

        // If the file is missing, nothing is sent and the page renders normally.
        if (file.Exists)
        {
            // Clear drops the page output and End stops processing, so the response body holds
            // only the file bytes; Content-Length is the file's size.
            Response.Clear();
            Response.AddHeader("Content-Disposition", "attachment;filename=" + idfilename);
            Response.AddHeader("Content-Length", file.Length.ToString());
            Response.ContentType = "application/octet-stream";
            Response.Flush();
            Response.WriteFile(file.FullName);
            Response.End();
        }

    }


}
