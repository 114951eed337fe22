/*
 * Drives the SwiftBrowser main window through its own handlers and the links on its home page,
 * checking tabs, the address box, pop-up handling, toolbar navigation, tab drawing, closing, the
 * tray icon and the history store. Each test gets a new window built in the constructor and torn
 * down in Dispose, and every step goes through Ui.run so all window work stays on the single
 * window thread. Pop-ups are raised by clicking link labels inside the first tab's browser with
 * Ui.click. Private handlers such as tab_main_DoubleClick are invoked by name with Ui.call, so
 * renaming them breaks these tests only at run time.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using com.lover.astd.common.config;
using swiftbrowser;
using Xunit;

public class MainWindowTests : IDisposable
{
    SwiftBrowser form;
    TabControl tabs;

    /// <summary>
    /// The form must be created on the window thread that later runs every step, so it is built
    /// inside Ui.run; tabs is read once from the private tab_main field and shared by every test.
    /// </summary>
    public MainWindowTests()
    {
        Ui.run(() =>
        {
            form = new SwiftBrowser();
            form.Show();
            tabs = Ui.get<TabControl>(form, "tab_main");
        });
    }

    /// <summary>
    /// Disposing goes through Ui.answer with Yes, so any confirmation box it raises is closed
    /// instead of blocking the window thread and the whole run.
    /// </summary>
    public void Dispose()
    {
        Ui.run(() => Ui.answer(DialogResult.Yes, () => form.Dispose()));
    }

    /// <summary>
    /// Reads the toolbar address box from its private field, so the tests see what the user would
    /// see.
    /// </summary>
    string address
    {
        get { return Ui.get<ToolStripComboBox>(form, "tool_combo_address").Text; }
    }

    [Fact]
    public void start_shows_the_home_page_in_the_first_tab()
    {
        Ui.run(() =>
        {
            Assert.Equal("离线浏览器 - " + GlobalConfig.Version, form.Text);
            Assert.Equal("挂机首页(双击关闭)", tabs.TabPages[0].Text);
            Assert.Equal(GlobalConfig.HomeUrl, address);
        });
    }

    [Fact]
    public void config_pop_ups_start_aso_with_the_page_cookies()
    {
        Ui.run(() =>
        {
            // The log is deleted first so that the line count awaited below reflects only this
            // test's two clicks.
            string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "aso.log");
            File.Delete(log);
            // The tool is started from the current directory; the failing-start test points it at
            // the temp folder instead.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            Ui.click(Ui.browser(tabs.TabPages[0]), "配置账号1");
            Ui.click(Ui.browser(tabs.TabPages[0]), "进入游戏3");
            // The launches finish asynchronously, so the test polls up to 200 rounds of 25 ms
            // (about five seconds) for both lines; they are sorted because either may be written
            // first.
            Ui.wait(() => File.Exists(log) && File.ReadAllLines(log).Length == 2);
            Assert.Equal(new[] { "7 c2f9a1 1", "7 c2f9a1 3" }, File.ReadAllLines(log).OrderBy(l => l));
            // No tab is added, because these pop-ups are handled outside the browser.
            Assert.Single(tabs.TabPages);
        });
    }

    [Fact]
    public void a_config_pop_up_with_a_bad_accid_opens_in_a_tab()
    {
        Ui.run(() =>
        {
            // With accid=x instead of the digits of the other config links, the pop-up is not
            // launched as a tool but opens as an ordinary second tab, which becomes selected.
            Ui.click(Ui.browser(tabs.TabPages[0]), "配置坏账号");
            Assert.Equal(2, tabs.TabPages.Count);
            Assert.Equal(GlobalConfig.HomeUrl + "astd/acc_push_conf?accid=x", Ui.url(tabs.SelectedTab));
        });
    }

    [Fact]
    public void a_config_tool_that_cannot_start_shows_an_error()
    {
        Ui.run(() =>
        {
            Environment.CurrentDirectory = Path.GetTempPath();
            // The temp folder leaves the tool unstartable; Ui.answer closes the error box with OK
            // and returns it so its text can be checked.
            var boxes = Ui.answer(DialogResult.OK, () => Ui.click(Ui.browser(tabs.TabPages[0]), "配置账号1"));
            Assert.StartsWith("启动配置失败, 请联系管理员, ", Ui.message(boxes.Single()));
            Assert.Single(tabs.TabPages);
        });
    }

    [Fact]
    public void the_self_login_pop_up_opens_the_dialog_modally_for_that_account()
    {
        Ui.run(() =>
        {
            // The dialog is modal, so Ui.answer closes it with Cancel; the single window returned
            // must be a SelfLoginForm whose account label was filled from the link's account.
            var shown = Ui.answer(DialogResult.Cancel, () => Ui.click(Ui.browser(tabs.TabPages[0]), "自助登录1"));
            var dialog = Assert.IsType<SelfLoginForm>(shown.Single());
            Assert.Equal("官方服-12-张三", Ui.get<Label>(dialog, "lbl_account").Text);
        });
    }

    [Fact]
    public void the_fee_pop_up_leaves_for_the_system_browser_only_on_the_page_host()
    {
        Ui.run(() =>
        {
            Ui.click(Ui.browser(tabs.TabPages[0]), "续费(另一主机)");
            Assert.Equal(2, tabs.TabPages.Count);
            Assert.Equal("http://127.0.0.1:8765/astd/online_fee?accid=1", Ui.url(tabs.SelectedTab));
            // Mono cannot hand a URL to a system browser; the handler gets as far as trying.
            Assert.ThrowsAny<Exception>(() => Ui.click(Ui.browser(tabs.TabPages[0]), "续费"));
            // The count stays at two, showing the same-host link took the system-browser path and
            // not a tab.
            Assert.Equal(2, tabs.TabPages.Count);
        });
    }

    [Fact]
    public void another_pop_up_opens_a_tab_once_and_then_selects_it()
    {
        Ui.run(() =>
        {
            Ui.click(Ui.browser(tabs.TabPages[0]), "公告");
            Assert.Equal(GlobalConfig.HomeUrl + "news", Ui.url(tabs.SelectedTab));
            // A tab's title is the URL's path followed by the close hint.
            Assert.Equal("/news(双击关闭)", tabs.SelectedTab.Text);
            // Going back to the first tab before the second click checks that the existing tab for
            // the same URL is reselected instead of a third being opened.
            tabs.SelectedIndex = 0;
            Ui.click(Ui.browser(tabs.TabPages[0]), "公告");
            Assert.Equal(2, tabs.TabPages.Count);
            Assert.Equal(1, tabs.SelectedIndex);
        });
    }

    [Fact]
    public void double_click_closes_a_tab_and_blanks_the_last()
    {
        Ui.run(() =>
        {
            Ui.click(Ui.browser(tabs.TabPages[0]), "公告");
            var closed = Ui.browser(tabs.SelectedTab);
            // The handler closes the selected tab and disposes its browser; with only one tab
            // left, the second call keeps the tab and navigates it to about:blank.
            Ui.call(form, "tab_main_DoubleClick", tabs, EventArgs.Empty);
            Assert.Single(tabs.TabPages);
            Assert.True(closed.IsDisposed);
            Ui.call(form, "tab_main_DoubleClick", tabs, EventArgs.Empty);
            Assert.Single(tabs.TabPages);
            Assert.Equal("about:blank", Ui.url(tabs.TabPages[0]));
        });
    }

    /// <summary>
    /// Raises the toolbar's ItemClicked handler as if the named button were clicked; the sender is
    /// null, so the handler must find the button in the event args.
    /// </summary>
    void tool(string button)
    {
        Ui.call(form, "toolbar_main_ItemClicked", null, new ToolStripItemClickedEventArgs(Ui.get<ToolStripItem>(form, button)));
    }

    [Fact]
    public void the_toolbar_adds_tabs_and_navigates_the_current_one()
    {
        Ui.run(() =>
        {
            tool("tool_btn_add");
            Assert.Equal(2, tabs.TabPages.Count);
            Assert.Equal(GlobalConfig.HomeUrl, Ui.url(tabs.SelectedTab));
            var box = Ui.get<ToolStripComboBox>(form, "tool_combo_address");
            box.Text = GlobalConfig.HomeUrl + "news";
            tool("tool_btn_go");
            Assert.Equal(GlobalConfig.HomeUrl + "news", Ui.url(tabs.SelectedTab));
            tool("tool_btn_back");
            Assert.Equal(GlobalConfig.HomeUrl, Ui.url(tabs.SelectedTab));
            tool("tool_btn_forward");
            Assert.Equal(GlobalConfig.HomeUrl + "news", Ui.url(tabs.SelectedTab));
            // The box is cleared before refresh to show that refresh writes the current tab's URL
            // back into it.
            box.Text = "";
            tool("tool_btn_refresh");
            Assert.Equal(GlobalConfig.HomeUrl + "news", address);
            box.Text = GlobalConfig.HomeUrl + "help";
            // Enter ('\r') in the address box navigates like the Go button.
            Ui.call(form, "tool_combo_address_KeyPress", box, new KeyPressEventArgs('\r'));
            Assert.Equal(GlobalConfig.HomeUrl + "help", Ui.url(tabs.SelectedTab));
        });
    }

    [Fact]
    public void selecting_a_tab_shows_its_address()
    {
        Ui.run(() =>
        {
            Ui.click(Ui.browser(tabs.TabPages[0]), "公告");
            tabs.SelectedIndex = 0;
            Assert.Equal(GlobalConfig.HomeUrl, address);
            tabs.SelectedIndex = 1;
            Assert.Equal(GlobalConfig.HomeUrl + "news", address);
        });
    }

    [Fact]
    public void each_tab_title_is_drawn_in_its_tab_with_the_red_close_frame()
    {
        Ui.run(() =>
        {
            Ui.click(Ui.browser(tabs.TabPages[0]), "公告");
            // The tabs are rendered to a bitmap; for each tab, row 12 from its left edge plus 5
            // across 100 pixels must hold a dark pixel (brightness below 0.3), e.g. a tab at X=2
            // scans x 7 to 106.
            var strip = new System.Drawing.Bitmap(tabs.Width, tabs.Height);
            tabs.DrawToBitmap(strip, new System.Drawing.Rectangle(0, 0, tabs.Width, tabs.Height));
            for (int i = 0; i < 2; i++)
            {
                var tab = tabs.GetTabRect(i);
                Assert.Contains(Enumerable.Range(tab.X + 5, 100), x => strip.GetPixel(x, 12).GetBrightness() < 0.3);
            }
            // The close frame is checked 15 pixels in from the right edge and 10 down from the top
            // of the last tab.
            var last = tabs.GetTabRect(1);
            Assert.Equal(System.Drawing.Color.Red.ToArgb(), strip.GetPixel(last.X + last.Width - 15, last.Y + 10).ToArgb());
        });
    }

    [Fact]
    public void closing_asks_first_and_only_yes_closes()
    {
        Ui.run(() =>
        {
            // No keeps the form alive; only the later Yes lets Close dispose it.
            var boxes = Ui.answer(DialogResult.No, () => form.Close());
            Assert.Equal("确认退出吗?", Ui.message(boxes.Single()));
            Assert.False(form.IsDisposed);
            Ui.answer(DialogResult.Yes, () => form.Close());
            Assert.True(form.IsDisposed);
        });
    }

    [Fact]
    public void the_tray_icon_shows_the_window_and_its_menu_exits()
    {
        Ui.run(() =>
        {
            Assert.True(Ui.get<NotifyIcon>(form, "notify_icon").Visible);
            form.Hide();
            // After Hide, a double-click on the tray icon shows the window again; the exit item
            // then raises exactly one confirmation box.
            Ui.call(form, "notify_icon_MouseDoubleClick", null, new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0));
            Assert.True(form.Visible);
            var boxes = Ui.answer(DialogResult.Yes, () => Ui.get<ToolStripMenuItem>(form, "menu_notify_exit").PerformClick());
            Assert.Single(boxes);
            Assert.True(form.IsDisposed);
        });
    }

    [Fact]
    public void visited_addresses_are_read_back_after_a_restart()
    {
        Ui.run(() =>
        {
            Ui.click(Ui.browser(tabs.TabPages[0]), "公告");
            Ui.click(Ui.browser(tabs.TabPages[0]), "续费(另一主机)");
            var restarted = (HistoryMgr)Activator.CreateInstance(typeof(HistoryMgr), true);
            var urls = restarted.filter_urls("localhost");
            Assert.Contains(GlobalConfig.HomeUrl, urls);
            Assert.Contains(GlobalConfig.HomeUrl + "news", urls);
            Assert.All(urls, u => Assert.StartsWith("http://localhost", u));
            Assert.Equal(urls.Distinct(), urls);
        });
    }
}
