/*
 * Stand-in server for what the browser talks to and cannot be had here: the site (its home page
 * and pop-up pages), its session service, the login service and the game server. It listens at
 * the HomeUrl setting, under localhost and 127.0.0.1, and prints every pushed session.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

public static class Server
{
    class Account
    {
        public int server_type, server_id;
        public string role, name, password, game_roles;
        public bool login_captcha, game_captcha, game_closed;
    }

    // The one site user and the accounts it has; accid 9 belongs to someone else.
    const int user_id = 7;
    const string user_auth = "c2f9a1";
    static Dictionary<int, Account> accounts = new Dictionary<int, Account>
    {
        { 1, new Account { server_type = 1, server_id = 12, role = "张三", name = "zhangsan", password = "pw1", game_roles = "张三:35,小张:8" } },
        { 2, new Account { server_type = 1, server_id = 12, role = "李四", name = "lisi", password = "pw2", game_roles = "李四:20", login_captcha = true } },
        { 3, new Account { server_type = 2, server_id = 3, role = "王五", name = "wangwu", password = "pw3", game_roles = "王五:41", game_captcha = true } },
        { 4, new Account { server_type = 2, server_id = 3, role = "赵六", name = "zhaoliu", password = "pw4", game_roles = "钱七:17" } },
        { 5, new Account { server_type = 1, server_id = 12, role = "周九", name = "zhoujiu", password = "pw5", game_roles = "周九:3", game_closed = true } },
        { 9, new Account { server_type = 1, server_id = 5, role = "孙八", name = "sunba", password = "pw9", game_roles = "孙八:9" } },
    };
    static HashSet<int> user_accounts = new HashSet<int> { 1, 2, 3, 4, 5 };

    // Captcha codes by the login's lsid cookie or the game's JSESSIONID, login tickets by lsid,
    // game sessions by JSESSIONID, and those whose game asks for its captcha.
    static Dictionary<string, string> codes = new Dictionary<string, string>();
    static Dictionary<string, string> tickets = new Dictionary<string, string>();
    static Dictionary<string, Account> games = new Dictionary<string, Account>();
    static HashSet<string> game_captchas = new HashSet<string>();
    static Random random = new Random();

    /// <summary>The code that the last captcha image shows.</summary>
    public static string last_code;

    static void Main()
    {
        start();
        Thread.Sleep(Timeout.Infinite);
    }

    public static void start()
    {
        Uri home = new Uri(ConfigurationManager.AppSettings["HomeUrl"]);
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(home.AbsoluteUri);
        listener.Prefixes.Add(new UriBuilder(home) { Host = "127.0.0.1" }.Uri.AbsoluteUri);
        listener.Start();
        Console.WriteLine("stand-in server at " + home);
        new Thread(() =>
        {
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => handle(context));
            }
        }) { IsBackground = true }.Start();
    }

    static void handle(HttpListenerContext context)
    {
        HttpListenerRequest request = context.Request;
        HttpListenerResponse response = context.Response;
        string form_text = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
        var form = FormData.parse(form_text);
        string path = request.Url.AbsolutePath;
        string lsid = cookie(request, "lsid");
        string jsessionid = cookie(request, "JSESSIONID");
        byte[] body;
        string type = "text/html; charset=utf-8";
        lock (accounts)
        {
            if (path == "/")
            {
                response.AppendHeader("Set-Cookie", "uid=" + user_id + "; path=/");
                response.AppendHeader("Set-Cookie", "uau=" + user_auth + "; path=/");
                body = page("挂机首页", home_links(request.Url));
            }
            else if (path == "/session/get" || path == "/session/push")
            {
                body = session(path, form);
            }
            else if (path == "/login")
            {
                if (lsid == null)
                {
                    lsid = Guid.NewGuid().ToString("N");
                    response.AppendHeader("Set-Cookie", "lsid=" + lsid + "; path=/");
                }
                body = login(form, lsid, response);
            }
            else if (path == "/login/captcha" || path == "/game/root/validateCode.action")
            {
                string key = path == "/login/captcha" ? lsid : jsessionid;
                codes[key ?? ""] = last_code = random.Next(1000, 10000).ToString();
                body = captcha(last_code);
                type = "image/png";
            }
            else if (path.StartsWith("/closed/"))
            {
                // The game server of a closed game: under maintenance.
                response.StatusCode = 503;
                body = page("维护中", "");
            }
            else if (path.StartsWith("/game/root/"))
            {
                body = game(path.Substring("/game/root/".Length), form, jsessionid);
            }
            else
            {
                body = page(path, "");
            }
        }
        response.ContentType = type;
        response.OutputStream.Write(body, 0, body.Length);
        response.Close();
    }

    static string cookie(HttpListenerRequest request, string name)
    {
        Cookie c = request.Cookies[name];
        return c == null ? null : c.Value;
    }

    static byte[] page(string title, string links)
    {
        return Encoding.UTF8.GetBytes("<html><head><title>" + title + "</title></head><body>" + links + "</body></html>");
    }

    static string home_links(Uri url)
    {
        string other_host = new UriBuilder(url) { Host = url.Host == "localhost" ? "127.0.0.1" : "localhost", Path = "/" }.Uri.AbsoluteUri;
        string[,] links =
        {
            { "/astd/acc_push_conf?accid=1", "配置账号1" },
            { "/astd/3/game", "进入游戏3" },
            { "/astd/acc_push_conf?accid=x", "配置坏账号" },
            { "/astd/acc_login_self?accid=1", "自助登录1" },
            { "/astd/acc_login_self?accid=2", "自助登录2(登录验证码)" },
            { "/astd/acc_login_self?accid=3", "自助登录3(游戏验证码)" },
            { "/astd/acc_login_self?accid=4", "自助登录4(角色不存在)" },
            { "/astd/acc_login_self?accid=5", "自助登录5(游戏维护中)" },
            { "/astd/acc_login_self?accid=9", "自助登录9(他人账号)" },
            { "/astd/online_fee?accid=1", "续费" },
            { other_host + "astd/online_fee?accid=1", "续费(另一主机)" },
            { "/news", "公告" },
        };
        StringBuilder html = new StringBuilder();
        for (int i = 0; i < links.GetLength(0); i++)
            html.AppendFormat("<a href=\"{0}\" target=\"_blank\">{1}</a><br>", links[i, 0], links[i, 1]);
        return html.ToString();
    }

    static byte[] reply(params object[] pairs)
    {
        return Encoding.UTF8.GetBytes(FormData.encode(pairs));
    }

    static byte[] session(string path, System.Collections.Specialized.NameValueCollection form)
    {
        int accid;
        int.TryParse(form["accid"], out accid);
        if (form["uid"] != user_id.ToString() || form["uau"] != user_auth)
            return reply("error", "用户验证失败");
        if (!user_accounts.Contains(accid))
            return reply("error", "账号" + accid + "不存在");
        Account a = accounts[accid];
        if (path == "/session/get")
            return reply("server_type", a.server_type, "server_id", a.server_id, "role", a.role, "name", a.name, "password", a.password);
        Console.WriteLine("pushed session: accid={0} gameurl={1} jsessionid={2} cookies={3}", accid, form["gameurl"], form["jsessionid"], form["cookies"]);
        return reply();
    }

    static byte[] login(System.Collections.Specialized.NameValueCollection form, string lsid, HttpListenerResponse response)
    {
        Account a = accounts.Values.FirstOrDefault(x => x.name == form["name"]);
        if (a == null || a.password != form["password"])
            return reply("status", "error", "reason", "用户名或密码错误");
        if (a.login_captcha)
        {
            string ticket;
            string code;
            bool asked = tickets.TryGetValue(lsid, out ticket) && ticket == form["ticket"];
            bool right = asked && codes.TryGetValue(lsid, out code) && code == form["code"];
            if (!right)
            {
                tickets[lsid] = Guid.NewGuid().ToString("N");
                return reply("status", "captcha", "ticket", tickets[lsid], "captcha", "/login/captcha", "reason", asked ? "验证码错误, 请重新输入" : "需要登录验证码, 请输入后点<开始登录>");
            }
            tickets.Remove(lsid);
        }
        string jsessionid = Guid.NewGuid().ToString("N");
        games[jsessionid] = a;
        if (a.game_captcha) game_captchas.Add(jsessionid);
        response.AppendHeader("Set-Cookie", "JSESSIONID=" + jsessionid + "; path=/");
        return reply("status", "ok", "game", new Uri(new Uri(ConfigurationManager.AppSettings["HomeUrl"]), a.game_closed ? "closed" : "game").AbsoluteUri, "jsessionid", jsessionid);
    }

    static byte[] game(string action, System.Collections.Specialized.NameValueCollection form, string jsessionid)
    {
        Account a;
        if (action == "time.action")
            return reply("code", 0, "time", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
        if (jsessionid == null || !games.TryGetValue(jsessionid, out a))
            return reply("code", 1);
        string code;
        if (action == "postValidateCode.action")
        {
            bool right = codes.TryGetValue(jsessionid, out code) && code == form["code"];
            if (right) game_captchas.Remove(jsessionid);
            return reply("code", right ? 0 : 1);
        }
        if (game_captchas.Contains(jsessionid))
            return reply("code", "captcha");
        if (action == "player.action")
            return reply("code", 0, "roles", a.game_roles);
        if (action == "reward.action")
            return reply("code", 0, "reward", "银币1000");
        return reply("code", 1);
    }

    static byte[] captcha(string code)
    {
        using (Bitmap image = new Bitmap(80, 30))
        using (Graphics g = Graphics.FromImage(image))
        using (Font font = new Font(FontFamily.GenericSansSerif, 16))
        using (MemoryStream png = new MemoryStream())
        {
            g.Clear(Color.White);
            g.DrawString(code, font, Brushes.DarkBlue, 8, 2);
            image.Save(png, ImageFormat.Png);
            return png.ToArray();
        }
    }
}
