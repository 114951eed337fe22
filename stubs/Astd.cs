/*
 * Stand-in for the maker's common library (the com.lover.astd.common namespaces): the session,
 * login and game calls that the self-login dialog makes. Each talks over HTTP to the stand-in
 * server in stubs/server, at addresses under the HomeUrl setting.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using com.lover.astd.common.config;
using com.lover.astd.common.model;

namespace com.lover.astd.common
{
    public interface ILogger
    {
        void logSingle(string text);
    }

    public interface IServer
    {
    }

    /// <summary>The site's session service: one account of the signed-in site user.</summary>
    public class UserSessionMgr
    {
        public static readonly UserSessionMgr instance = new UserSessionMgr();

        public int UserId;
        public string UserAuth;
        public int AccId;
        public AccountData Account;

        /// <summary>Returns "" and sets Account, or the reason the session was refused.</summary>
        public string getSession()
        {
            try
            {
                NameValueCollection reply = Http.post(Http.site("session/get"), null, "uid", UserId, "uau", UserAuth, "accid", AccId);
                if (reply["error"] != null) return reply["error"];
                Account = new AccountData();
                Account.Server_type = int.Parse(reply["server_type"]);
                Account.ServerId = int.Parse(reply["server_id"]);
                Account.RoleName = reply["role"];
                Account.UserName = reply["name"];
                Account.Password = reply["password"];
                return "";
            }
            catch (WebException ex)
            {
                return ex.Message;
            }
        }

        /// <summary>Uploads the account's game session; returns "" or the reason it failed.</summary>
        public string pushSession()
        {
            try
            {
                string cookies = string.Join("; ", Account.Cookies.Select(c => c.Name + "=" + c.Value));
                NameValueCollection reply = Http.post(Http.site("session/push"), null, "uid", UserId, "uau", UserAuth, "accid", AccId,
                    "cookies", cookies, "jsessionid", Account.JsessionId, "gameurl", Account.GameUrl);
                return reply["error"] ?? "";
            }
            catch (WebException ex)
            {
                return ex.Message;
            }
        }
    }

    static class Http
    {
        internal static Uri site(string path)
        {
            return new Uri(new Uri(GlobalConfig.HomeUrl), path);
        }

        internal static CookieContainer jar(Uri uri, List<Cookie> cookies)
        {
            CookieContainer jar = new CookieContainer();
            foreach (Cookie c in cookies ?? new List<Cookie>()) jar.Add(uri, c);
            return jar;
        }

        /// <summary>GETs the address when form is null, else POSTs the form.</summary>
        internal static byte[] send(Uri uri, CookieContainer jar, string form)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
            request.CookieContainer = jar ?? new CookieContainer();
            if (form != null)
            {
                byte[] body = Encoding.UTF8.GetBytes(form);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                using (Stream s = request.GetRequestStream()) s.Write(body, 0, body.Length);
            }
            using (WebResponse response = request.GetResponse())
            using (MemoryStream m = new MemoryStream())
            {
                response.GetResponseStream().CopyTo(m);
                return m.ToArray();
            }
        }

        /// <summary>Posts name, value pairs as a form; the reply is a form too.</summary>
        internal static NameValueCollection post(Uri uri, CookieContainer jar, params object[] pairs)
        {
            return FormData.parse(Encoding.UTF8.GetString(send(uri, jar, FormData.encode(pairs))));
        }
    }
}

namespace com.lover.astd.common.model
{
    public class AccountData
    {
        public int Server_type;
        public int ServerId;
        public string RoleName;
        public string UserName;
        public string Password;
        public string GameUrl;
        public List<Cookie> Cookies;
        public string JsessionId;
    }

    public class User
    {
        public string Name;
        public int Level;

        public User(logic.ServiceFactory factory)
        {
        }
    }

    public enum LogLevel
    {
        Debug,
        Info,
        Error
    }
}

namespace com.lover.astd.common.model.enumer
{
    public enum AccountStatus
    {
        Offline,
        Online
    }
}

namespace com.lover.astd.common.manager
{
    public static class EnumString
    {
        static string[] _server_types = { "未知", "官方服", "联运服" };

        public static string getString(int server_type)
        {
            return server_type > 0 && server_type < _server_types.Length ? _server_types[server_type] : _server_types[0];
        }
    }

    /// <summary>Logs an account in at the login service.</summary>
    public class LoginMgr
    {
        /// <summary>
        /// Starts a login, or continues one with the typed captcha code and the CaptchaExtra of the
        /// result that asked for it. Failures come back in the result, never as a throw.
        /// </summary>
        public partner.LoginResult doLogin(partner.ILoginReceiver receiver, ref List<Cookie> cookies, string code, string extra)
        {
            AccountData account = receiver.getAccount();
            partner.LoginResult result = new partner.LoginResult();
            Uri login = Http.site("login");
            try
            {
                receiver.setLoginStatus(code == null ? "正在登录..." : "正在提交登录验证码...");
                CookieContainer jar = Http.jar(login, cookies);
                NameValueCollection reply = Http.post(login, jar, "name", account.UserName, "password", account.Password, "code", code, "ticket", extra);
                cookies = jar.GetCookies(login).Cast<Cookie>().ToList();
                result.WebCookies = cookies;
                if (reply["status"] == "ok")
                {
                    result.StatusCode = partner.LoginStatusCode.SUCCESS;
                    result.GameUrl = reply["game"];
                    result.JSessionID = reply["jsessionid"];
                    receiver.setLoginStatus("登录成功, 正在进入游戏...");
                }
                else if (reply["status"] == "captcha")
                {
                    result.StatusCode = partner.LoginStatusCode.NEED_EXTRA_STEP;
                    result.StatusDesc = reply["reason"];
                    result.CaptchaExtra = reply["ticket"];
                    result.CaptchaUrl = new Uri(login, reply["captcha"]).AbsoluteUri;
                    result.CaptchaImage = getCaptchaImage(result.CaptchaUrl, ref cookies);
                    result.WebCookies = cookies;
                }
                else
                {
                    result.StatusCode = partner.LoginStatusCode.NET_FAILED;
                    result.StatusDesc = "登录失败, " + reply["reason"];
                }
            }
            catch (WebException ex)
            {
                result.StatusCode = partner.LoginStatusCode.NET_FAILED;
                result.StatusDesc = "登录失败, " + ex.Message;
            }
            return result;
        }

        /// <summary>Fetches a captcha image with the cookies, or gives null.</summary>
        public Image getCaptchaImage(string url, ref List<Cookie> cookies)
        {
            try
            {
                Uri uri = new Uri(url);
                CookieContainer jar = Http.jar(uri, cookies);
                byte[] data = Http.send(uri, jar, null);
                cookies = jar.GetCookies(uri).Cast<Cookie>().ToList();
                return Image.FromStream(new MemoryStream(data));
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}

namespace com.lover.astd.common.partner
{
    public interface ILoginReceiver
    {
        void setLoginStatus(string status);
        AccountData getAccount();
    }

    public enum LoginStatusCode
    {
        SUCCESS,
        NEED_EXTRA_STEP,
        NET_FAILED
    }

    public class LoginResult
    {
        string _status_desc;

        public LoginStatusCode StatusCode;
        public string ErrMessage;
        /// <summary>ErrMessage when one is set, else the login's own description.</summary>
        public string StatusDesc
        {
            get { return string.IsNullOrEmpty(ErrMessage) ? _status_desc : ErrMessage; }
            set { _status_desc = value; }
        }
        public List<Cookie> WebCookies;
        public string CaptchaExtra;
        public Image CaptchaImage;
        public string CaptchaUrl;
        public string GameUrl;
        public string JSessionID;
    }
}

namespace com.lover.astd.common.logic
{
    /// <summary>The game's clock: TimeStamp is the server's time in ms.</summary>
    public class TmrMgr
    {
        long _offset;

        static long now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        public long TimeStamp
        {
            get { return now() + _offset; }
        }

        public void setServerTime(long ms)
        {
            _offset = ms - now();
        }
    }

    public class ServiceFactory
    {
        MiscMgr _misc;

        public TmrMgr TmrMgr { get; } = new TmrMgr();

        public MiscMgr getMiscManager()
        {
            return _misc ?? (_misc = new MiscMgr(this));
        }
    }

    /// <summary>Sends the game's requests to its address with the JSESSIONID cookie.</summary>
    public class ProtocolMgr
    {
        Uri _game_url;
        string _jsessionid;
        ServiceFactory _factory;

        public ProtocolMgr(User user, ILogger logger, IServer server, string gameUrl, string jsessionid, ServiceFactory factory)
        {
            _game_url = new Uri(gameUrl.EndsWith("/") ? gameUrl : gameUrl + "/");
            _jsessionid = jsessionid;
            _factory = factory;
        }

        /// <summary>Throws when the game asks for its captcha first.</summary>
        public NameValueCollection request(string action, params object[] pairs)
        {
            Uri uri = new Uri(_game_url, string.Format("root/{0}.action?{1}", action, _factory.TmrMgr.TimeStamp));
            CookieContainer jar = new CookieContainer();
            jar.Add(uri, new Cookie("JSESSIONID", _jsessionid));
            NameValueCollection reply = Http.post(uri, jar, pairs);
            if (reply["code"] == "captcha") throw new Exception("游戏要求输入验证码");
            return reply;
        }
    }

    public class MiscMgr
    {
        ServiceFactory _factory;

        public MiscMgr(ServiceFactory factory)
        {
            _factory = factory;
        }

        public void getServerTime(ProtocolMgr protocol, ILogger logger)
        {
            _factory.TmrMgr.setServerTime(long.Parse(protocol.request("time")["time"]));
        }

        /// <summary>0 when the role is found and the user filled, 2 when no role has that name, else the game's code.</summary>
        public int getPlayerInfo(ProtocolMgr protocol, ILogger logger, string role_name, User user)
        {
            NameValueCollection reply = protocol.request("player");
            int code = int.Parse(reply["code"]);
            if (code != 0) return code;
            foreach (string role in reply["roles"].Split(','))
            {
                string[] name_level = role.Split(':');
                if (name_level[0] != role_name) continue;
                user.Name = name_level[0];
                user.Level = int.Parse(name_level[1]);
                return 0;
            }
            return 2;
        }

        public void getLoginReward(ProtocolMgr protocol, ILogger logger, User user)
        {
            logger.logSingle("登录奖励: " + protocol.request("reward", "role", user.Name)["reward"]);
        }

        public bool postValidateCode(ProtocolMgr protocol, ILogger logger, string code)
        {
            return protocol.request("postValidateCode", "code", code)["code"] == "0";
        }
    }
}
