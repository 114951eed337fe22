/*
 * Stand-in for Internet Explorer's WebBrowser ActiveX control (AxSHDocVw) and the document
 * interface it hands out (mshtml): Mono has no COM, and no package serves them. It has only the
 * members the browser uses. Navigate loads an http/https page through one cookie store that all
 * browsers share, as IE's is, sets Document before it returns, and shows the page's links: one
 * with target="_blank" raises NewWindow3 as IE does for a pop-up, any other navigates in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace mshtml
{
    public interface IHTMLDocument2
    {
        string url { get; }
        string title { get; }
        string cookie { get; }
    }
}

namespace AxSHDocVw
{
    public class DWebBrowserEvents2_NewWindow3Event
    {
        public string bstrUrl;
        public bool cancel;
    }

    public class DWebBrowserEvents2_DocumentCompleteEvent
    {
        public object uRL;
    }

    public class DWebBrowserEvents2_BeforeNavigate2Event
    {
    }

    public delegate void DWebBrowserEvents2_NewWindow3EventHandler(object sender, DWebBrowserEvents2_NewWindow3Event e);
    public delegate void DWebBrowserEvents2_DocumentCompleteEventHandler(object sender, DWebBrowserEvents2_DocumentCompleteEvent e);
    public delegate void DWebBrowserEvents2_BeforeNavigate2EventHandler(object sender, DWebBrowserEvents2_BeforeNavigate2Event e);

    public class AxWebBrowser : Control
    {
        static CookieContainer _cookies = new CookieContainer();
        List<string> _history = new List<string>();
        int _index = -1;
        FlowLayoutPanel _links = new FlowLayoutPanel();

        public event DWebBrowserEvents2_NewWindow3EventHandler NewWindow3;
        public event DWebBrowserEvents2_DocumentCompleteEventHandler DocumentComplete;
        public event DWebBrowserEvents2_BeforeNavigate2EventHandler BeforeNavigate2;

        public object Document { get; private set; }
        public bool Silent { get; set; }

        public AxWebBrowser()
        {
            _links.Dock = DockStyle.Fill;
            _links.FlowDirection = FlowDirection.TopDown;
            Controls.Add(_links);
        }

        public void Navigate(string url)
        {
            _history.RemoveRange(_index + 1, _history.Count - _index - 1);
            _history.Add(url);
            load(++_index);
        }

        public void GoBack()
        {
            if (_index > 0) load(--_index);
        }

        public void GoForward()
        {
            if (_index < _history.Count - 1) load(++_index);
        }

        /// <summary>Reloads the page; Refresh stays the control's repaint, as in IE's wrapper.</summary>
        public void CtlRefresh()
        {
            if (_index >= 0) load(_index);
        }

        void load(int index)
        {
            string url = _history[index];
            BeforeNavigate2?.Invoke(this, new DWebBrowserEvents2_BeforeNavigate2Event());
            Uri uri;
            string html = "";
            if (Uri.TryCreate(url, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                try
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
                    request.CookieContainer = _cookies;
                    using (WebResponse response = request.GetResponse())
                    using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                        html = reader.ReadToEnd();
                }
                catch (WebException ex)
                {
                    html = "<title>" + ex.Message + "</title>";
                }
            }
            else
            {
                uri = null;
            }
            Document = new HtmlDocument(url, uri, Regex.Match(html, "<title>(.*?)</title>").Groups[1].Value);

            _links.Controls.Clear();
            foreach (Match m in Regex.Matches(html, "<a ([^>]*)>(.*?)</a>"))
            {
                string href = Regex.Match(m.Groups[1].Value, "href=\"([^\"]*)\"").Groups[1].Value;
                LinkLabel link = new LinkLabel();
                link.AutoSize = true;
                link.Text = m.Groups[2].Value;
                link.Tag = uri == null ? href : new Uri(uri, href).AbsoluteUri;
                bool pop_up = m.Groups[1].Value.Contains("target=\"_blank\"");
                link.LinkClicked += (s, e) => follow((string)link.Tag, pop_up);
                _links.Controls.Add(link);
            }
            DocumentComplete?.Invoke(this, new DWebBrowserEvents2_DocumentCompleteEvent { uRL = url });
        }

        void follow(string url, bool pop_up)
        {
            if (!pop_up)
            {
                Navigate(url);
                return;
            }
            // A pop-up that no handler cancels would open a window of IE's own; the stand-in has none.
            NewWindow3?.Invoke(this, new DWebBrowserEvents2_NewWindow3Event { bstrUrl = url });
        }

        class HtmlDocument : mshtml.IHTMLDocument2
        {
            Uri _uri;

            public HtmlDocument(string url, Uri uri, string title)
            {
                this.url = url;
                _uri = uri;
                this.title = title;
            }

            public string url { get; private set; }
            public string title { get; private set; }
            public string cookie
            {
                get { return _uri == null ? "" : _cookies.GetCookieHeader(_uri); }
            }
        }
    }
}
