// Stand-in for the DevExpress ASP.NET controls, written for this project (not DevExpress code):
// the base control of the date editor and the grid.
using System.Web.UI.WebControls;

namespace DevExpress.Web.ASPxClasses
{
    public abstract class ASPxWebControl : WebControl
    {
        // The name of the client-side object (the grid's script makes window[ClientInstanceName]).
        public string ClientInstanceName
        {
            get { return (string)ViewState["ClientInstanceName"] ?? string.Empty; }
            set { ViewState["ClientInstanceName"] = value; }
        }

        protected T GetState<T>(string key, T dflt)
        {
            object o = ViewState[key];
            return o == null ? dflt : (T)o;
        }
    }
}
