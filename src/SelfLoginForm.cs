/*
 * Runs a manual login for one account taken from a shared session, then shows status text. On load
 * it fetches the session and enables the login button. The button runs a background worker that
 * calls the login manager, either fresh or continuing with the typed login captcha when the
 * previous result asked for an extra step. After a successful login it stores the cookies, session
 * id and game address on the account, then fetches the server time, player info and login reward.
 * On success, or after an accepted in-game captcha, the form uploads the session. _login_result
 * carries state between clicks. The ILogger and IServer members do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;

using com.lover.astd.common;
using model = com.lover.astd.common.model;
using logic = com.lover.astd.common.logic;
using partner = com.lover.astd.common.partner;
using manager = com.lover.astd.common.manager;

namespace swiftbrowser
{
    public class SelfLoginForm : Form, ILogger, IServer
    {
        manager.LoginMgr _loginMgr = new manager.LoginMgr();
        string _gameUrl;
        string _jsessionid;
        /// <summary>
        /// Set only by a login run, so the game-captcha methods need a login to have run first.
        /// </summary>
        model.AccountData _account;
        model.User _user;
        logic.ServiceFactory _factory;
        /// <summary>
        /// Kept between runs; when its status is NEED_EXTRA_STEP, the next login continues instead
        /// of starting over.
        /// </summary>
        partner.LoginResult _login_result;
        //-------------------------------------------------------------
        public SelfLoginForm()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Writes the ids onto the shared UserSessionMgr instance, the same object that Load and
        /// the upload call into.
        /// </summary>
        public void setInfo(int uid, string uauth, int accid)
        {
            UserSessionMgr.instance.UserId = uid;
            UserSessionMgr.instance.UserAuth = uauth;
            UserSessionMgr.instance.AccId = accid;
        }
        //-------------------------------------------------------------
        #region WindowsClick
        private void SelfLoginForm_Load(object sender, EventArgs e)
        {
            // An empty string means success. On error the login button stays disabled as the
            // designer left it.
            string get_session_error = UserSessionMgr.instance.getSession();
            if(get_session_error.Length > 0)
            {
                setStatus("获取用户会话出错, " + get_session_error);
                return;
            }

            setStatus("获取用户信息成功, 请点击<开始登录>进行自助登录");
            model.AccountData raw_acc = UserSessionMgr.instance.Account;
            // Shows "server type-server id-role name"; EnumString turns the server type into its
            // text.
            lbl_account.Text =  string.Format("{0}-{1}-{2}", manager.EnumString.getString(raw_acc.Server_type), 
                                                             raw_acc.ServerId,raw_acc.RoleName);
            bg_worker.CancelAsync();
            btn_login.Enabled = true;
        }
        void setStatus(string status)
        {
            lbl_status.Text = status;
        }
        void btn_login_Click(object sender, EventArgs e)
        {
            // Disabled until RunWorkerCompleted, because calling RunWorkerAsync while the worker
            // is busy throws. The typed captcha code is read here, on the form's thread.
            btn_login.Enabled = false;
            bg_worker.RunWorkerAsync(txt_verify_code.Text);
        }
        #endregion

        #region DoThings
        public Image getValidateCode()
        {
            string game_url = _account.GameUrl;
            // Example: a game address ending in "game" becomes "game/root/validateCode.action?"
            // followed by the timer's timestamp.
            if (!game_url.EndsWith("/")) game_url += "/";
            string validate_code_url = string.Format("{0}root/validateCode.action?{1}", game_url, _factory.TmrMgr.TimeStamp);
            // If the call replaces the list passed by ref, the new list stays in this local and is
            // not written back to _account.
            List<System.Net.Cookie> cookies = _account.Cookies;
            return _loginMgr.getCaptchaImage(validate_code_url, ref cookies);
        }
        public bool submitValidateCode(string code)
        {
            // Builds a new ProtocolMgr from the user, session id and factory set by the last login
            // run.
            logic.ProtocolMgr worker = new logic.ProtocolMgr(_user, this, this, _account.GameUrl, _account.JsessionId, _factory);
            return _factory.getMiscManager().postValidateCode(worker, this, code);
        }
        #endregion

        #region Login
        void bg_worker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            string game_code = e.Argument as string;
            // Status strings from the login manager go through ReportProgress, so they reach the
            // UI thread in ProgressChanged.
            CommonReceiver receiver = new CommonReceiver(UserSessionMgr.instance.Account, bg_worker);

            // Continuing passes the previous attempt's cookies and CaptchaExtra along with the
            // typed code.
            if (_login_result != null && _login_result.StatusCode == partner.LoginStatusCode.NEED_EXTRA_STEP)
            {
                //continue the login
                List<System.Net.Cookie> web_cookies = _login_result.WebCookies;
                _login_result = _loginMgr.doLogin(receiver, ref web_cookies, game_code, _login_result.CaptchaExtra);
            }
            else
            {
                //first try
                List<System.Net.Cookie> web_cookies = new List<System.Net.Cookie>();
                _login_result = _loginMgr.doLogin(receiver, ref web_cookies, null, null);
            }

            // A fresh factory and user on every run, so no player data from an earlier attempt
            // carries over.
            _factory = new logic.ServiceFactory();
            _user = new model.User(_factory);
            _account = UserSessionMgr.instance.Account;

            if (_login_result.StatusCode == partner.LoginStatusCode.SUCCESS)
            {
                _gameUrl = _login_result.GameUrl;
                _jsessionid = _login_result.JSessionID;
                // Stored on the account so getValidateCode and submitValidateCode can use them
                // later.
                _account.Cookies = _login_result.WebCookies;
                _account.JsessionId = _login_result.JSessionID;
                _account.GameUrl = _login_result.GameUrl;

                logic.ProtocolMgr worker = new logic.ProtocolMgr(_user, this, this, _gameUrl, _jsessionid, _factory);
                _factory.getMiscManager().getServerTime(worker, this);

                //get player info
                try
                {
                    // Error codes 2, 3, 4, and 1 or 10 each turn the result into NET_FAILED with
                    // its own message; any other code leaves SUCCESS. None of them return, so the
                    // login reward is still requested after a failure code.
                    int errcode = _factory.getMiscManager().getPlayerInfo(worker, this, _account.RoleName, _user);
                    if(errcode == 2)
                    {
                        _login_result.ErrMessage = "您选择的角色不存在";
                        _login_result.StatusCode = partner.LoginStatusCode.NET_FAILED;
                    }
                    if (errcode == 3)
                    {
                        _login_result.ErrMessage = "切换角色失败";
                        _login_result.StatusCode = partner.LoginStatusCode.NET_FAILED;
                    }
                    if (errcode == 4)
                    {
                        _login_result.ErrMessage = "角色被封号";
                        _login_result.StatusCode = partner.LoginStatusCode.NET_FAILED;
                    }
                    if (errcode == 1 || errcode == 10)
                    {
                        _login_result.ErrMessage = "获取用户信息失败, 请重试";
                        _login_result.StatusCode = partner.LoginStatusCode.NET_FAILED;
                    }
                    _factory.getMiscManager().getLoginReward(worker, this, _user);
               }
                catch(Exception ep){
                    // A captcha message in the exception shows the game-captcha image and marks
                    // the run as failed, so no upload happens from this run. Any other exception
                    // fails the run with its message.
                    if(ep.Message.Contains("验证码"))
                    {
                        _login_result.ErrMessage = "出现游戏验证码, 请输入";
                        refresh_game_code();
                        _login_result.StatusCode = partner.LoginStatusCode.NET_FAILED;
                    }
                    else
                    {
                        _login_result.ErrMessage = "获取用户信息失败, " + ep.Message;
                        _login_result.StatusCode = partner.LoginStatusCode.NET_FAILED;
                    }
                }
            }

            // The result goes to RunWorkerCompleted and also stays in _login_result for the next
            // click.
            e.Result = _login_result;
        }
        void bg_worker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            string status = e.UserState as string;
            // A UserState that is not a string is ignored.
            if (status == null) return;
            setStatus(status);
        }
        void bg_worker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            btn_login.Enabled = true;
            partner.LoginResult result = e.Error == null ? e.Result as partner.LoginResult : null;
            if(result == null)
            {
                // A run that threw, or a missing result, gets a generic retry message.
                setStatus("登录失败, 请重试下吧");
                return;
            }

            string status_desc = result.StatusDesc;
            bool ok = result.StatusCode == partner.LoginStatusCode.SUCCESS;

            // NEED_EXTRA_STEP is not SUCCESS, so after showing the captcha it falls through to
            // display the status text. A missing image returns early with its own message.
            if (result.StatusCode == partner.LoginStatusCode.NEED_EXTRA_STEP)
            {
                if (result.CaptchaImage == null)
                {
                    //failed to get the image
                    setStatus("获取验证码图片失败, 请重试");
                    return;
                }

                pic_verify_code.Image = result.CaptchaImage;
                btn_verify_code.Enabled = true;
                txt_verify_code.Enabled = true;
            }

            if (!ok)
            {
                setStatus(status_desc);
            }
            else
            {
                upload_login_status();
            }
        }
        void upload_login_status()
        {
            // An empty error string means the upload worked.
            string push_session_error = UserSessionMgr.instance.pushSession();
            if (push_session_error.Length > 0)
            {
                setStatus("上传登录状态到服务器失败, 请重试");
            }
            else
            {
                setStatus("上传成功, 请关闭此窗口, 并稍等1-2分钟后刷新挂机页面");
            }
        }
        void btn_cancel_Click(object sender, EventArgs e)
        {
            bg_worker.CancelAsync();
            btn_login.Enabled = true;
        }
        void btn_verify_code_Click(object sender, EventArgs e)
        {
            // Null before the first login attempt.
            if(_login_result == null)
            {
                setStatus("程序出错了, 请关闭重新打开");
                return;
            }

            List<System.Net.Cookie> cookies = _login_result.WebCookies;
            // Uses the captcha address and cookies from the last result; only the picture changes,
            // not _login_result.
            Image img = _loginMgr.getCaptchaImage(_login_result.CaptchaUrl, ref cookies);

            if(img == null)
            {
                setStatus("获取验证图片失败, 请重试");
                return;
            }

            pic_verify_code.Image = img;
        }
        #endregion

        //------------------------------------------------------ 
        #region IServer
        public void startServer()
        {
        }
        /// <summary>
        /// Like the other IServer members here, this does nothing; the form implements the
        /// interface so it can be passed to ProtocolMgr and the misc manager.
        /// </summary>
        public void stopServer(bool is_user_operate = false)
        {
        }
        public void notifyState(model.enumer.AccountStatus status)
        {
        }
        public void startReLoginTimer()
        {
        }
        public void startReLoginTimerImpl(int waitSeconds = 1800)
        {
        }
        public void refreshPlayerSafe()
        {
        }
        public void notifySingleExe(string exe_name)
        {
        }
        public void init_completed()
        {
        }
        #endregion
        //-----------------------------------------------
        #region ILogger
        public void logDebug(string text)
        {
        }
        /// <summary>
        /// The ILogger members do nothing, so log text from the protocol calls is dropped.
        /// </summary>
        public void logError(string text)
        {
        }
        public void log(string text, System.Drawing.Color color)
        {
        }
        public void logSingle(string text)
        {
        }
        public void logSurprise(string text)
        {
        }
        public void Log(string logtext, model.LogLevel level, System.Drawing.Color logColor)
        {
        }
        protected void LogFile(string logtext)
        {
        }
        #endregion
        //-------------------------------------------------------------
        #region CommonReceiver
        class CommonReceiver : partner.ILoginReceiver
        {
            /// <summary>
            /// The account returned by getAccount to the login manager.
            /// </summary>
            model.AccountData _acc;
            System.ComponentModel.BackgroundWorker _worker;
            public CommonReceiver(model.AccountData account, System.ComponentModel.BackgroundWorker worker)
            {
                _acc = account;
                _worker = worker;
            }
            public void setLoginStatus(string status)
            {
                // The percentage is always 0. ReportProgress throws unless WorkerReportsProgress
                // is true, which the designer sets.
                _worker.ReportProgress(0, status);
            }
            public model.AccountData getAccount(){
                return _acc;
            }
        }
        #endregion
        //----------------------------------------------------------
        #region GameCode
        void refresh_game_code()
        {
            // Called both from the refresh button and from the login run's captcha handler on the
            // worker thread, so the picture is set through Invoke on the form's thread.
            Image img = getValidateCode();
            Invoke(new Action(() => pic_game_code.Image = img));
        }
        void btn_game_code_Click(object sender, EventArgs e)
        {
            // No game address before a login has reached the game.
            if (_gameUrl == null)
            {
                setStatus("请先点击<开始登录>");
                return;
            }
            refresh_game_code();
        }
        void btn_submit_game_code_Click(object sender, EventArgs e)
        {
            if (_gameUrl == null)
            {
                setStatus("请先点击<开始登录>");
                return;
            }
            // A successful submit uploads the session, just as a successful login does.
            bool ok = submitValidateCode(txt_game_code.Text);
            if (ok)
            {
                MessageBox.Show("提交验证码成功");
                upload_login_status();
            }
            else
            {
                MessageBox.Show("提交验证码失败, 看看是否输入的验证码有误?");
            }
        }
        #endregion
        //----------------------------------------------------------
        #region Designer
        private System.ComponentModel.IContainer components = null;
        private Label lbl_status;
        private Label lbl_account;
        private Button btn_login;
        private System.ComponentModel.BackgroundWorker bg_worker;
        private PictureBox pic_verify_code;
        private TextBox txt_verify_code;
        private Label label1;
        private Button btn_verify_code;
        private Button btn_game_code;
        private TextBox txt_game_code;
        private PictureBox pic_game_code;
        private Button btn_submit_game_code;
        private Panel panel1;
        private Panel panel2;
        private Label label2;
        private Label label3;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Wires every event handler. The login and login-captcha buttons start disabled, and the
        /// worker is set to report progress and support cancellation.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelfLoginForm));
            this.lbl_status = new Label();
            this.lbl_account = new Label();
            this.btn_login = new Button();
            this.bg_worker = new System.ComponentModel.BackgroundWorker();
            this.pic_verify_code = new PictureBox();
            this.txt_verify_code = new TextBox();
            this.label1 = new Label();
            this.btn_verify_code = new Button();
            this.btn_game_code = new Button();
            this.txt_game_code = new TextBox();
            this.pic_game_code = new PictureBox();
            this.btn_submit_game_code = new Button();
            this.panel1 = new Panel();
            this.label2 = new Label();
            this.panel2 = new Panel();
            this.label3 = new Label();
            ((System.ComponentModel.ISupportInitialize)(this.pic_verify_code)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pic_game_code)).BeginInit();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // lbl_status
            // 
            this.lbl_status.Font = new Font("宋体", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.lbl_status.ForeColor = SystemColors.HotTrack;
            this.lbl_status.Location = new Point(18, 9);
            this.lbl_status.Name = "lbl_status";
            this.lbl_status.Size = new Size(517, 23);
            this.lbl_status.TabIndex = 0;
            this.lbl_status.Text = "正在获取账号信息...";
            this.lbl_status.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // lbl_account
            // 
            this.lbl_account.Font = new Font("宋体", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.lbl_account.ForeColor = Color.DarkRed;
            this.lbl_account.Location = new Point(14, 36);
            this.lbl_account.Name = "lbl_account";
            this.lbl_account.Size = new Size(521, 23);
            this.lbl_account.TabIndex = 1;
            this.lbl_account.Text = "这里显示账号信息";
            this.lbl_account.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // btn_login
            // 
            this.btn_login.Enabled = false;
            this.btn_login.Location = new Point(437, 55);
            this.btn_login.Name = "btn_login";
            this.btn_login.Size = new Size(75, 71);
            this.btn_login.TabIndex = 2;
            this.btn_login.Text = "开始登录";
            this.btn_login.UseVisualStyleBackColor = true;
            this.btn_login.Click += new EventHandler(this.btn_login_Click);
            // 
            // bg_worker
            // 
            this.bg_worker.WorkerReportsProgress = true;
            this.bg_worker.WorkerSupportsCancellation = true;
            this.bg_worker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bg_worker_DoWork);
            this.bg_worker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bg_worker_ProgressChanged);
            this.bg_worker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bg_worker_RunWorkerCompleted);
            // 
            // pic_verify_code
            // 
            this.pic_verify_code.Location = new Point(3, 47);
            this.pic_verify_code.Name = "pic_verify_code";
            this.pic_verify_code.Size = new Size(235, 89);
            this.pic_verify_code.TabIndex = 4;
            this.pic_verify_code.TabStop = false;
            // 
            // txt_verify_code
            // 
            this.txt_verify_code.Location = new Point(250, 106);
            this.txt_verify_code.Name = "txt_verify_code";
            this.txt_verify_code.Size = new Size(181, 21);
            this.txt_verify_code.TabIndex = 5;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(249, 83);
            this.label1.Name = "label1";
            this.label1.Size = new Size(179, 12);
            this.label1.TabIndex = 6;
            this.label1.Text = "这里输入可能需要的登录验证码:";
            // 
            // btn_verify_code
            // 
            this.btn_verify_code.Enabled = false;
            this.btn_verify_code.Location = new Point(247, 54);
            this.btn_verify_code.Name = "btn_verify_code";
            this.btn_verify_code.Size = new Size(106, 23);
            this.btn_verify_code.TabIndex = 7;
            this.btn_verify_code.Text = "刷新登录验证码";
            this.btn_verify_code.UseVisualStyleBackColor = true;
            this.btn_verify_code.Click += new EventHandler(this.btn_verify_code_Click);
            // 
            // btn_game_code
            // 
            this.btn_game_code.Location = new Point(244, 63);
            this.btn_game_code.Name = "btn_game_code";
            this.btn_game_code.Size = new Size(106, 23);
            this.btn_game_code.TabIndex = 10;
            this.btn_game_code.Text = "刷新游戏验证码";
            this.btn_game_code.UseVisualStyleBackColor = true;
            this.btn_game_code.Click += new EventHandler(this.btn_game_code_Click);
            // 
            // txt_game_code
            // 
            this.txt_game_code.Location = new Point(244, 107);
            this.txt_game_code.Name = "txt_game_code";
            this.txt_game_code.Size = new Size(117, 21);
            this.txt_game_code.TabIndex = 9;
            // 
            // pic_game_code
            // 
            this.pic_game_code.Location = new Point(3, 48);
            this.pic_game_code.Name = "pic_game_code";
            this.pic_game_code.Size = new Size(235, 89);
            this.pic_game_code.TabIndex = 8;
            this.pic_game_code.TabStop = false;
            // 
            // btn_submit_game_code
            // 
            this.btn_submit_game_code.Location = new Point(437, 63);
            this.btn_submit_game_code.Name = "btn_submit_game_code";
            this.btn_submit_game_code.Size = new Size(75, 74);
            this.btn_submit_game_code.TabIndex = 11;
            this.btn_submit_game_code.Text = "提交游戏验证码";
            this.btn_submit_game_code.UseVisualStyleBackColor = true;
            this.btn_submit_game_code.Click += new EventHandler(this.btn_submit_game_code_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.pic_verify_code);
            this.panel1.Controls.Add(this.btn_verify_code);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.txt_verify_code);
            this.panel1.Controls.Add(this.btn_login);
            this.panel1.Location = new Point(12, 60);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(523, 141);
            this.panel1.TabIndex = 12;
            // 
            // label2
            // 
            this.label2.ForeColor = Color.DarkRed;
            this.label2.Location = new Point(7, 11);
            this.label2.Name = "label2";
            this.label2.Size = new Size(490, 33);
            this.label2.TabIndex = 8;
            this.label2.Text = "下方如果显示图片, 则说明需要登录验证码, 请在登录验证码输入框中输入验证码, 然后点 <<开始登录>>";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.label3);
            this.panel2.Controls.Add(this.pic_game_code);
            this.panel2.Controls.Add(this.btn_game_code);
            this.panel2.Controls.Add(this.btn_submit_game_code);
            this.panel2.Controls.Add(this.txt_game_code);
            this.panel2.Location = new Point(12, 207);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(523, 139);
            this.panel2.TabIndex = 13;
            // 
            // label3
            // 
            this.label3.ForeColor = Color.DarkRed;
            this.label3.Location = new Point(3, 7);
            this.label3.Name = "label3";
            this.label3.Size = new Size(490, 33);
            this.label3.TabIndex = 12;
            this.label3.Text = "下方如果显示图片, 则说明游戏出现验证码, 请在登录验证码输入框中输入验证码, 然后点 <<提交游戏验证码>>";
            // 
            // SelfLoginForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(554, 358);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.lbl_account);
            this.Controls.Add(this.lbl_status);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Name = "SelfLoginForm";
            this.Text = "自助登录";
            this.Load += new EventHandler(this.SelfLoginForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pic_verify_code)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pic_game_code)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
