/*
 * Signs OAuth 1.0 HMAC-SHA1 GET requests to a configured base URL and stores the returned token,
 * secret and user id on the instance. AuthorizationLinkGet fetches a request token and builds the
 * authorize link; once Verifier is set, AccessTokenGet on the same instance exchanges them for the
 * access token.
 */
using System;
using System.Configuration;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace WACommon.Web
{
    public class oAuthSina
    {
        public string token, tokenSecret = "", Verifier, UserId;
        private string url = ConfigurationManager.AppSettings["SinaOAuthUrl"];

        public string AuthorizationLinkGet(string callback)
        {
            Call("request_token");
            return url + "authorize?oauth_token=" + token + "&oauth_callback=" + Uri.EscapeDataString(callback);
        }

        public void AccessTokenGet()
        {
            Call("access_token");
        }

        private void Call(string step)
        {
            var settings = ConfigurationManager.AppSettings;
            // Parameters are kept in alphabetical order, as the signature base string requires;
            // subtracting the Unix epoch in ticks gives seconds since 1970.
            string query = "oauth_consumer_key=" + settings["SinaAppKey"] + "&oauth_nonce=" + Guid.NewGuid()
                + "&oauth_signature_method=HMAC-SHA1&oauth_timestamp=" + (DateTime.UtcNow.Ticks - 621355968000000000) / TimeSpan.TicksPerSecond
                + (token == null ? "" : "&oauth_token=" + Uri.EscapeDataString(token)) + (Verifier == null ? "" : "&oauth_verifier=" + Uri.EscapeDataString(Verifier));
            // The key is the app secret, an ampersand, then the token secret, which is empty
            // before the first reply.
            var hmac = new HMACSHA1(Encoding.ASCII.GetBytes(settings["SinaAppSecret"] + "&" + tokenSecret));
            string signature = Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes("GET&" + Uri.EscapeDataString(url + step) + "&" + Uri.EscapeDataString(query))));
            var reply = HttpUtility.ParseQueryString(new WebClient().DownloadString(url + step + "?" + query + "&oauth_signature=" + Uri.EscapeDataString(signature)));
            token = reply["oauth_token"];
            tokenSecret = reply["oauth_token_secret"];
            UserId = reply["user_id"];
        }
    }
}
