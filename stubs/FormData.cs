/*
 * The url-encoded forms that the stand-in library and the stand-in server send each other, both
 * ways. System.Web's HttpUtility is not used: under Mono it swaps in the web configuration, which
 * hides the program's own appSettings.
 */
using System;
using System.Collections.Specialized;
using System.Net;
using System.Text;

static class FormData
{
    public static string encode(params object[] pairs)
    {
        StringBuilder form = new StringBuilder();
        for (int i = 0; i < pairs.Length; i += 2)
            form.Append(i == 0 ? "" : "&").Append(pairs[i]).Append('=').Append(WebUtility.UrlEncode(Convert.ToString(pairs[i + 1])));
        return form.ToString();
    }

    public static NameValueCollection parse(string form)
    {
        NameValueCollection values = new NameValueCollection();
        foreach (string pair in form.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
        {
            int eq = pair.IndexOf('=');
            if (eq > 0) values[WebUtility.UrlDecode(pair.Substring(0, eq))] = WebUtility.UrlDecode(pair.Substring(eq + 1));
        }
        return values;
    }
}
