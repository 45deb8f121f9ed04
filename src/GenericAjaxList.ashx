<%@ WebHandler Language="C#" Class="GenericAjaxList" %>
using System.Data;
using System.Web;
using BusinessLogicLayer;

/// <summary>The typed lists' endpoint: ?spec=…&amp;text=… answers one "text|id" line per match.</summary>
public class GenericAjaxList : IHttpHandler, System.Web.SessionState.IRequiresSessionState
{
    public bool IsReusable { get { return true; } }

    public void ProcessRequest(HttpContext context)
    {
        context.Response.ContentType = "text/plain";
        if (context.Session["userid"] == null) return;
        foreach (DataRow row in new GenericMethod().GetList(context.Request["spec"] ?? "", context.Request["text"] ?? "").Rows)
        {
            context.Response.Write(row["text"] + "|" + row["id"] + "\n");
        }
    }
}
