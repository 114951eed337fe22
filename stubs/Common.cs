/*
 * Stand-in for the maker's common library (the com.lover.* namespaces): the settings, the cookie
 * parser and the message box that the browser calls.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Net;
using System.Windows.Forms;

namespace com.lover.astd.common.config
{
    public static class GlobalConfig
    {
        /// <summary>The site's home page, from the HomeUrl setting.</summary>
        public static string HomeUrl
        {
            get { return ConfigurationManager.AppSettings["HomeUrl"]; }
        }

        public static string Version
        {
            get { return Application.ProductVersion; }
        }
    }
}

namespace com.lover.common
{
    public static class CommonUtils
    {
        /// <summary>Parses a document.cookie string such as "uid=7; uau=abc".</summary>
        public static List<Cookie> generateCookies(string cookie_text)
        {
            List<Cookie> cookies = new List<Cookie>();
            foreach (string part in (cookie_text ?? "").Split(';'))
            {
                int eq = part.IndexOf('=');
                string name = (eq < 0 ? part : part.Substring(0, eq)).Trim();
                if (name.Length > 0)
                    cookies.Add(new Cookie(name, eq < 0 ? "" : part.Substring(eq + 1).Trim()));
            }
            return cookies;
        }
    }

    public class UiUtils
    {
        static UiUtils _instance = new UiUtils();

        public static UiUtils getInstance()
        {
            return _instance;
        }

        public void error(string text)
        {
            MessageBox.Show(text, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
