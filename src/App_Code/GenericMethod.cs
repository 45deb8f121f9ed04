/*
 * Serves the pages' shared start-up check and their typed-ahead lists. On page load,
 * PageInitializer has DBEngine check the current request's session and page access. The two spec
 * methods return short strings of the form "List~arg…". GetList turns such a string and the typed
 * text into a parameterized query and runs it on the default connection. Pages therefore pass only
 * list names and arguments, while all the list SQL stays in GetList.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;

namespace BusinessLogicLayer
{
    public class GenericMethod
    {
        public enum WhichCall { PageLoad }

        /// <summary>
        /// Only PageLoad does anything; the full request URL is passed, from which DBEngine keeps
        /// just the file name.
        /// </summary>
        public void PageInitializer(WhichCall call, string[] args)
        {
            if (call == WhichCall.PageLoad)
            {
                new DBEngine(string.Empty).Call_CheckPageaccessebility(HttpContext.Current.Request.Url.ToString());
            }
        }

        /// <summary>The spec of the typed currency list (see GetList).</summary>
        public string GetCurrencyDetail()
        {
            return "Currency";
        }

        /// <summary>The spec of the typed instrument list of an exchange segment (see GetList).</summary>
        public string GetAssetsOrDerivative(string type, int exchangeSegment, int productId, string series, DateTime date)
        {
            // Example: exchange segment 4 gives "Instrument~4", which GetList binds as @arg1 = "4"
            // for the Equity_ExchSegmentID filter.
            return "Instrument~" + exchangeSegment;
        }

        /// <summary>
        /// Runs the typed list that spec names ("List~arg1~arg2…") for the text typed so far;
        /// columns text and id. The SQL stays here: @text is the typed text, @arg1… the spec's arguments.
        /// </summary>
        public DataTable GetList(string spec, string text)
        {
            // Split keeps empty pieces, so "GroupMaster~" binds @arg1 as an empty string, while a
            // spec with no "~" binds only @text.
            string[] parts = spec.Split('~');
            string sql;
            switch (parts[0])
            {
                case "Currency":
                    // The text column is name and code together; a NULL part becomes empty, giving
                    // for example "Euro [EUR]".
                    sql = "select isnull(rtrim(Currency_Name),'')+' ['+isnull(rtrim(Currency_AlphaCode),'')+']' as text, Currency_id as id from Master_Currency where Currency_Name like @text+'%' or Currency_AlphaCode like @text+'%' order by Currency_Name";
                    break;
                case "Instrument":
                    sql = "select ltrim(rtrim(isnull(Equity_TickerSymbol,'')))+' ['+ltrim(rtrim(isnull(Equity_Series,'')))+']' as text, Equity_SeriesID as id from master_equity where Equity_ExchSegmentID=@arg1 and Equity_TickerSymbol like @text+'%' order by Equity_TickerSymbol";
                    break;
                case "Client":
                    sql = "select isnull(cnt_firstName,'')+' ['+isnull(cnt_ucc,'')+']' as text, cnt_internalId as id from tbl_master_contact where cnt_firstName like @text+'%' or cnt_ucc like @text+'%' order by cnt_firstName";
                    break;
                case "ClientCode":
                    // The id here is the internal id and the client code joined by "-", and only
                    // contacts whose internal id starts with CL are listed.
                    sql = "select isnull(cnt_firstName,'')+' ['+isnull(cnt_ucc,'')+']' as text, cnt_internalId+'-'+isnull(cnt_ucc,'') as id from tbl_master_contact where cnt_internalId like 'CL%' and (cnt_firstName like @text+'%' or cnt_ucc like @text+'%') order by cnt_firstName";
                    break;
                case "Branch":
                    sql = "select branch_description as text, branch_id as id from tbl_master_branch where branch_description like @text+'%' order by branch_description";
                    break;
                case "GroupMaster":
                    sql = "select gpm_Description as text, gpm_id as id from tbl_master_groupmaster where gpm_Type=@arg1 and gpm_Description like @text+'%' order by gpm_Description";
                    break;
                case "Party":
                    sql = "select party_name as text, party_id as id from tbl_master_party where party_name like @text+'%' order by party_name";
                    break;
                default:
                    // An unknown list name returns a table without columns or rows and sends no
                    // query.
                    return new DataTable();
            }
            SqlCommand cmd = new SqlCommand(sql);
            // Each query matches @text as a prefix (@text + '%'), so empty typed text matches
            // every row whose compared column is not NULL.
            cmd.Parameters.AddWithValue("@text", text);
            // Arguments are numbered from 1 in spec order and are all sent, even those the chosen
            // query does not use.
            for (int i = 1; i < parts.Length; i++)
            {
                cmd.Parameters.AddWithValue("@arg" + i, parts[i]);
            }
            return new DBEngine(string.Empty).GetDataTable(cmd);
        }
    }
}
