// Stand-in for the DevExpress ASP.NET controls, written for this project (not DevExpress code):
// a date editor rendered as a plain text input, its value read back with EditFormatString.
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Web.UI;
using DevExpress.Web.ASPxClasses;

namespace DevExpress.Web.ASPxEditors
{
    public class ASPxDateEdit : ASPxWebControl, IPostBackDataHandler
    {
        // A DateTime, or null when there is no value.
        public object Value
        {
            get { return ViewState["Value"]; }
            set { ViewState["Value"] = ToDate(value); }
        }

        // DateTime.MinValue when there is no value.
        public DateTime Date
        {
            get { object v = Value; return v == null ? DateTime.MinValue : (DateTime)v; }
            set { Value = value == DateTime.MinValue ? null : (object)value; }
        }

        // The value in EditFormatString, "" when there is no value.
        public string Text
        {
            get { object v = Value; return v == null ? string.Empty : ((DateTime)v).ToString(EditFormatString, CultureInfo.CurrentCulture); }
            set { Value = Parse(value); }
        }

        public string EditFormatString
        {
            get { string f = (string)ViewState["EditFormatString"]; return string.IsNullOrEmpty(f) ? CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern : f; }
            set { ViewState["EditFormatString"] = value; }
        }

        public bool ClientEnabled
        {
            get { return GetState("ClientEnabled", true); }
            set { ViewState["ClientEnabled"] = value; }
        }

        object ToDate(object value)
        {
            if (value == null || value is DBNull) return null;
            if (value is DateTime) return value;
            DateTime d;
            string s = value as string;
            if (s == null) return Convert.ToDateTime(value, CultureInfo.CurrentCulture);
            return Parse(s) ?? (DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.None, out d) ? (object)d : null);
        }

        // Text in EditFormatString; empty or unparseable text gives no value.
        object Parse(string text)
        {
            DateTime d;
            if (text == null || text.Trim().Length == 0) return null;
            if (DateTime.TryParseExact(text.Trim(), EditFormatString, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out d)) return d;
            return null;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "text");
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, Text);
            if (!ClientEnabled || !IsEnabled) writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
            if (!string.IsNullOrEmpty(CssClass)) writer.AddAttribute(HtmlTextWriterAttribute.Class, CssClass);
            string style = Style.Value;
            if (!Width.IsEmpty) style = "width:" + Width + ";" + style;
            if (!string.IsNullOrEmpty(style)) writer.AddAttribute(HtmlTextWriterAttribute.Style, style);
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            // A disabled input is not posted by browsers: keep the value from ViewState.
            string posted = postCollection[postDataKey];
            if (posted == null || !ClientEnabled || !IsEnabled || posted.Trim() == Text) return false;
            Value = Parse(posted);
            return true;
        }

        public void RaisePostDataChangedEvent() { }
    }
}
