// 替代品 (stand-in): 入口網站的登入不在此, 它只留下 Session["LoginUserId"]。
// 這裡以查詢字串 id 設定它, 再轉到 MainPage.aspx, 此外不做任何事。
using System.Web;
using System.Web.SessionState;

namespace SignInStub
{
  public class SignIn : IHttpHandler, IRequiresSessionState
  {
    public bool IsReusable { get { return true; } }

    public void ProcessRequest(HttpContext context)
    {
      context.Session["LoginUserId"] = context.Request.QueryString["id"];
      context.Response.Redirect("MainPage.aspx");
    }
  }
}
