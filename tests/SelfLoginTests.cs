/*
 * Exercises SelfLoginForm's login run against the server started by Ui.run, where the account
 * passed to setInfo picks the outcome: 1 succeeds, 2 asks for a login captcha, 3 for a game
 * captcha, 4 lacks the role, 5 fails at the game server and 9 is refused a session. open builds
 * and shows the form and hooks the BackgroundWorker's progress and completion events; login clicks
 * the button and waits for completion, so the assertions see the final status. Cross-thread
 * checking is switched on in open and off again in Dispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using swiftbrowser;
using Xunit;

public class SelfLoginTests : IDisposable
{
    SelfLoginForm form;
    /// <summary>
    /// Every message the worker reported, in order, across all runs of one test.
    /// </summary>
    List<string> progress = new List<string>();
    /// <summary>
    /// Set by RunWorkerCompleted and cleared by login before each run.
    /// </summary>
    bool done;

    void open(int accid)
    {
        // As under a debugger, a window touched from another thread throws. Dead tray icons go
        // first: Mono's touch their window when they are finalized.
        GC.Collect();
        GC.WaitForPendingFinalizers();
        Control.CheckForIllegalCrossThreadCalls = true;
        form = new SelfLoginForm();
        form.setInfo(7, "c2f9a1", accid);
        var worker = Ui.get<BackgroundWorker>(form, "bg_worker");
        // Both handlers are attached before Show and before any run, so no report or completion is
        // missed.
        worker.ProgressChanged += (s, e) => progress.Add((string)e.UserState);
        worker.RunWorkerCompleted += (s, e) => done = true;
        form.Show();
    }

    public void Dispose()
    {
        Ui.run(() => form.Dispose());
        // Switched off again so the flag does not carry over into other tests on the same window
        // thread.
        Control.CheckForIllegalCrossThreadCalls = false;
    }

    T control<T>(string name)
    {
        return Ui.get<T>(form, name);
    }

    string status
    {
        get { return control<Label>("lbl_status").Text; }
    }

    void login()
    {
        done = false;
        // The click handler starts the worker and returns; Ui.wait pumps messages until
        // RunWorkerCompleted sets done and fails after about five seconds.
        Ui.call(form, "btn_login_Click", null, EventArgs.Empty);
        Ui.wait(() => done);
    }

    [Fact]
    public void load_shows_the_account_and_enables_login()
    {
        Ui.run(() =>
        {
            open(1);
            Assert.Equal("官方服-12-张三", control<Label>("lbl_account").Text);
            Assert.True(control<Button>("btn_login").Enabled);
        });
    }

    [Fact]
    public void a_refused_session_is_shown_and_login_stays_disabled()
    {
        Ui.run(() =>
        {
            open(9);
            Assert.Equal("获取用户会话出错, 账号9不存在", status);
            Assert.False(control<Button>("btn_login").Enabled);
        });
    }

    [Fact]
    public void login_reports_its_steps_and_uploads_the_session()
    {
        Ui.run(() =>
        {
            open(1);
            login();
            Assert.Contains("正在登录...", progress);
            Assert.StartsWith("上传成功, ", status);
        });
    }

    [Fact]
    public void a_game_server_that_fails_ends_the_run_with_a_retry_message()
    {
        Ui.run(() =>
        {
            open(5);
            login();
            Assert.Equal("登录失败, 请重试下吧", status);
            Assert.True(control<Button>("btn_login").Enabled);
        });
    }

    [Fact]
    public void a_missing_role_fails_the_login()
    {
        Ui.run(() =>
        {
            open(4);
            login();
            Assert.Equal("您选择的角色不存在", status);
        });
    }

    [Fact]
    public void the_login_captcha_is_shown_refreshed_and_continues_the_login()
    {
        Ui.run(() =>
        {
            open(2);
            login();
            var picture = control<PictureBox>("pic_verify_code");
            Image first = picture.Image;
            Assert.NotNull(first);
            Assert.True(control<TextBox>("txt_verify_code").Enabled);
            Ui.call(form, "btn_verify_code_Click", null, EventArgs.Empty);
            // A refresh must load a new image object into the picture box, not reuse the first
            // one.
            Assert.NotSame(first, picture.Image);
            // Entering Server.last_code lets the second run get past the captcha to the upload.
            control<TextBox>("txt_verify_code").Text = Server.last_code;
            login();
            Assert.StartsWith("上传成功, ", status);
        });
    }

    [Fact]
    public void a_wrong_login_code_says_so()
    {
        Ui.run(() =>
        {
            open(2);
            login();
            control<TextBox>("txt_verify_code").Text = "0";
            login();
            Assert.Equal("验证码错误, 请重新输入", status);
        });
    }

    string submit_game_code(string code)
    {
        control<TextBox>("txt_game_code").Text = code;
        // The submit handler answers with a message box, closed here with OK; its text is
        // returned.
        var boxes = Ui.answer(DialogResult.OK, () => Ui.call(form, "btn_submit_game_code_Click", null, EventArgs.Empty));
        return Ui.message(boxes.Single());
    }

    [Fact]
    public void the_game_captcha_is_shown_refreshed_and_accepted()
    {
        Ui.run(() =>
        {
            open(3);
            Ui.call(form, "btn_game_code_Click", null, EventArgs.Empty);
            // Submitting before any login run only sets a status asking for the login to be
            // started first.
            Ui.call(form, "btn_submit_game_code_Click", null, EventArgs.Empty);
            Assert.Equal("请先点击<开始登录>", status);
            login();
            Assert.Equal("出现游戏验证码, 请输入", status);
            var picture = control<PictureBox>("pic_game_code");
            Image first = picture.Image;
            Assert.NotNull(first);
            Ui.call(form, "btn_game_code_Click", null, EventArgs.Empty);
            Assert.NotSame(first, picture.Image);
            Assert.Equal("提交验证码成功", submit_game_code(Server.last_code));
            Assert.StartsWith("上传成功, ", status);
        });
    }

    [Fact]
    public void a_wrong_game_code_says_so()
    {
        Ui.run(() =>
        {
            open(3);
            login();
            Assert.StartsWith("提交验证码失败, ", submit_game_code("0"));
        });
    }
}
