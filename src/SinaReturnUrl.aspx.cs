/*
 * Runs both legs of an OAuth sign-in with oAuthSina. Without an oauth_verifier it gets an
 * authorization link using this page's URL, keeps the request token pair in session and redirects
 * there. On the return trip it restores that pair, exchanges it for an access token, stores a
 * SysUser in session, then redirects to a local ReturnUrl or to the forms default URL.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using WACommon.Web;

public partial class Account_SinaReturnUrl : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        oAuthSina oauth = new oAuthSina();
        if (Request["oauth_verifier"] != null)
        {
            // The token pair read here is the one saved in session by the else branch on the
            // earlier request.
            oauth.token = Session["oauth_token"].ToString();
            oauth.tokenSecret = Session["oauth_token_secret"].ToString();

            oauth.Verifier = Request["oauth_verifier"].ToString();
            oauth.AccessTokenGet();
            Session["oauth_token"] = oauth.token;
            Session["oauth_token_secret"] = oauth.tokenSecret;
            Session["User_Session_key"] = new SysUser() { UserId = 0
                                                        ,UserName = oauth.UserId
                                                        ,DisplayName = oauth.UserId
                                                        ,IsAuthenticated = oauth.UserId != null
                                                        ,HomepageAddress = oauth.UserId
                                                        };
            string returnUrl = Request["ReturnUrl"];
            Response.Redirect(IsLocalUrl(returnUrl) ? returnUrl : FormsAuthentication.DefaultUrl);
        }
        else
        {
            string link = oauth.AuthorizationLinkGet(Request.Url.AbsoluteUri);
            Session["oauth_token"] = oauth.token;
            Session["oauth_token_secret"] = oauth.tokenSecret;
            Response.Redirect(link);
        }

    }

    private bool IsLocalUrl(string url)
    {
        if (string.IsNullOrWhiteSpace(url))
        {
            return false;
        }
        foreach (char c in url)
        {
            if (char.IsControl(c))
            {
                return false;
            }
        }
        string trimmed = url.Trim();
        // Rejects protocol-relative and backslash forms such as "//host/path", which browsers may
        // treat as another host.
        if (trimmed.StartsWith("//") || trimmed.StartsWith("/\\") || trimmed.StartsWith("\\"))
        {
            return false;
        }
        Uri absolute;
        // Absolute URLs pass only with an http or https scheme and the same host as this request.
        if (!trimmed.StartsWith("/") && Uri.TryCreate(trimmed, UriKind.Absolute, out absolute))
        {
            return (absolute.Scheme == Uri.UriSchemeHttp || absolute.Scheme == Uri.UriSchemeHttps)
                && string.Equals(absolute.Host, Request.Url.Host, StringComparison.OrdinalIgnoreCase);
        }
        // A colon must come after a '/', '?' or '#'. For example, in "/a?x:y" the '/' at index 0
        // comes before the ':' at index 4, so it passes.
        return trimmed.IndexOf(':') < 0 || trimmed.IndexOfAny(new[] { '/', '?', '#' }) < trimmed.IndexOf(':');
    }
}
