// Stand-in for the DevExpress ASP.NET controls, written for this project (not DevExpress code):
// a grid bound through DataSourceID, rendered as a plain table, with a filter row and a
// client object whose PerformCallback(arg) makes a full postback raising CustomCallback.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Web;
using System.Web.UI;
using DevExpress.Web.ASPxClasses;

namespace DevExpress.Web.ASPxGridView
{
    public delegate void ASPxGridViewCustomCallbackEventHandler(object sender, ASPxGridViewCustomCallbackEventArgs e);

    public class ASPxGridViewCustomCallbackEventArgs : EventArgs
    {
        readonly string parameters;
        public ASPxGridViewCustomCallbackEventArgs(string parameters) { this.parameters = parameters; }
        public string Parameters { get { return parameters; } }
    }

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ASPxGridViewSettings
    {
        readonly StateBag state;
        internal ASPxGridViewSettings(StateBag state) { this.state = state; }
        [NotifyParentProperty(true)]
        public bool ShowFilterRow
        {
            get { object o = state["ShowFilterRow"]; return o != null && (bool)o; }
            set { state["ShowFilterRow"] = value; }
        }
    }

    public class ASPxGridView : ASPxWebControl, IPostBackDataHandler, IPostBackEventHandler
    {
        const string FilterArgument = "$flt";
        ASPxGridViewSettings settings;
        DataView view;

        public event ASPxGridViewCustomCallbackEventHandler CustomCallback;

        public string DataSourceID
        {
            get { return (string)ViewState["DataSourceID"] ?? string.Empty; }
            set { ViewState["DataSourceID"] = value; }
        }

        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ASPxGridViewSettings Settings
        {
            get { return settings ?? (settings = new ASPxGridViewSettings(ViewState)); }
        }

        // A DataView RowFilter, e.g. [RTA_Name] LIKE 'abc%'. Setting it clears the filter row's inputs.
        public string FilterExpression
        {
            get { return (string)ViewState["FilterExpression"] ?? string.Empty; }
            set { ViewState["FilterExpression"] = value; ViewState["FilterTexts"] = null; }
        }

        string[] Columns { get { return (string[])ViewState["Columns"] ?? new string[0]; } }
        string[] FilterTexts { get { return (string[])ViewState["FilterTexts"] ?? new string[Columns.Length]; } }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Page.RegisterRequiresPostBack(this);
            Page.ClientScript.GetPostBackEventReference(this, string.Empty);
            view = Select();
            string[] cols = new string[view.Table.Columns.Count];
            for (int i = 0; i < cols.Length; i++)
            {
                DataColumn c = view.Table.Columns[i];
                cols[i] = "[" + c.ColumnName.Replace("]", "\\]") + "]";
                if (c.DataType != typeof(string)) cols[i] = "Convert(" + cols[i] + ", 'System.String')";
            }
            ViewState["Columns"] = cols; // the left side of each column's LIKE
        }

        DataView Select()
        {
            IEnumerable data = null;
            if (DataSourceID.Length > 0)
            {
                IDataSource source = null;
                for (Control c = NamingContainer; c != null && source == null; c = c.NamingContainer)
                    source = c.FindControl(DataSourceID) as IDataSource;
                if (source == null) throw new HttpException("ASPxGridView '" + ID + "': no data source control '" + DataSourceID + "'.");
                source.GetView(string.Empty).Select(DataSourceSelectArguments.Empty, delegate(IEnumerable d) { data = d; });
            }
            DataView dv = data as DataView;
            DataView result = dv != null ? new DataView(dv.Table, dv.RowFilter, dv.Sort, dv.RowStateFilter) : new DataView(ToTable(data));
            string filter = FilterExpression;
            if (filter.Length > 0)
                result.RowFilter = result.RowFilter.Length > 0 ? "(" + result.RowFilter + ") AND (" + filter + ")" : filter;
            return result;
        }

        /// <summary>
        /// Data that is not a DataView becomes a table of string columns named after the first
        /// item's properties, so filtering compares text. DevExpress keeps each field's own type.
        /// </summary>
        static DataTable ToTable(IEnumerable data)
        {
            DataTable t = new DataTable();
            if (data == null) return t;
            PropertyDescriptorCollection props = null;
            foreach (object item in data)
            {
                if (props == null)
                {
                    props = TypeDescriptor.GetProperties(item);
                    foreach (PropertyDescriptor p in props) t.Columns.Add(p.Name, typeof(string));
                }
                DataRow r = t.NewRow();
                foreach (PropertyDescriptor p in props) r[p.Name] = Convert.ToString(p.GetValue(item));
                t.Rows.Add(r);
            }
            return t;
        }

        static string Like(string column, string text)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char ch in text)
            {
                if (ch == '*' || ch == '%' || ch == '[' || ch == ']') sb.Append('[').Append(ch).Append(']');
                else if (ch == '\'') sb.Append("''");
                else sb.Append(ch);
            }
            return column + " LIKE '" + sb + "%'";
        }

        // Reads the filter row's inputs ({UniqueID}$flt{i}, i = column index) and rebuilds FilterExpression.
        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string[] cols = Columns, texts = FilterTexts;
            if (!Settings.ShowFilterRow || texts.Length != cols.Length) return false;
            bool changed = false;
            for (int i = 0; i < cols.Length; i++)
            {
                string v = postCollection[UniqueID + "$flt" + i];
                if (v == null || v == (texts[i] ?? string.Empty)) continue;
                texts[i] = v;
                changed = true;
            }
            if (!changed) return false;
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < cols.Length; i++)
            {
                if (string.IsNullOrEmpty(texts[i])) continue;
                if (sb.Length > 0) sb.Append(" AND ");
                sb.Append(Like(cols[i], texts[i]));
            }
            FilterExpression = sb.ToString();
            ViewState["FilterTexts"] = texts;
            return false;
        }

        public void RaisePostDataChangedEvent() { }

        // __doPostBack(UniqueID, arg): "$flt" applies the filter row (already read); anything else is a callback.
        public void RaisePostBackEvent(string eventArgument)
        {
            if (eventArgument != FilterArgument && CustomCallback != null)
                CustomCallback(this, new ASPxGridViewCustomCallbackEventArgs(eventArgument ?? string.Empty));
        }

        protected override void Render(HtmlTextWriter w)
        {
            if (view == null) view = Select();
            Page.ClientScript.RegisterForEventValidation(UniqueID, FilterArgument);
            string id = ClientID, uid = UniqueID, js = "__doPostBack('" + uid.Replace("'", "\\'") + "'";
            w.Write("<table id=\"" + id + "\" class=\"dxgvTable\" border=\"1\" cellspacing=\"0\" cellpadding=\"3\"" + (Width.IsEmpty ? "" : " style=\"width:" + Width + "\"") + "><tr class=\"dxgvHeader\">");
            DataColumnCollection cols = view.Table.Columns;
            foreach (DataColumn c in cols) w.Write("<th>" + HttpUtility.HtmlEncode(c.ColumnName) + "</th>");
            if (Settings.ShowFilterRow)
            {
                string[] texts = FilterTexts;
                string post = js + ",'" + FilterArgument + "')";
                w.Write("</tr><tr class=\"dxgvFilterRow\">");
                for (int i = 0; i < cols.Count; i++)
                    w.Write("<td><input type=\"text\" name=\"" + uid + "$flt" + i + "\" id=\"" + id + "_flt" + i + "\" value=\"" +
                        HttpUtility.HtmlAttributeEncode(i < texts.Length ? texts[i] : null) + "\" onchange=\"" + post +
                        "\" onkeydown=\"if(event.keyCode==13){" + post + ";return false;}\" /></td>");
            }
            w.Write("</tr>");
            if (view.Count == 0) w.Write("<tr class=\"dxgvEmptyDataRow\"><td colspan=\"" + Math.Max(1, cols.Count) + "\">No data to display</td></tr>");
            foreach (DataRowView r in view)
            {
                w.Write("<tr class=\"dxgvDataRow\">");
                for (int i = 0; i < cols.Count; i++) w.Write("<td>" + HttpUtility.HtmlEncode(Convert.ToString(r[i])) + "</td>");
                w.Write("</tr>");
            }
            string name = ClientInstanceName.Length > 0 ? ClientInstanceName : id;
            // In this stub, PerformCallback posts the whole page. DevExpress instead sends an
            // asynchronous callback that raises CustomCallback and re-renders only the grid.
            w.Write("</table><script type=\"text/javascript\">window['" + name.Replace("'", "\\'") + "']={PerformCallback:function(a){" + js + ",a==null?'':String(a));}};</script>");
        }
    }
}
