/*
 * Hosts one AxWebBrowser per tab page and turns the site's pop-up links into local actions. Load
 * opens the home URL in the first tab. Each browser's NewWindow3 request is cancelled and its URL
 * matched against fixed path patterns. A matching handler reads the uid and uau cookies of the
 * requesting page and passes them on. Any URL that no handler takes opens in a tab. Every tab
 * keeps its browser as Controls[0], and the navigation, tab and toolbar handlers all look it up by
 * that index.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using com.lover.astd.common.config;
using com.lover.common;
using AxSHDocVw;
using mshtml;
using swiftbrowser.Properties;

namespace swiftbrowser
{
	public class SwiftBrowser : Form
	{
		/// <summary>
		/// The start page, loaded on form Load and by the add-tab button.
		/// </summary>
		private string _home_url = GlobalConfig.HomeUrl;
		private bool _intentExit;
		private IContainer components;
		private TabControl tab_main;
		private ToolStrip toolbar_main;
		private ToolStripButton tool_btn_back;
		private ToolStripButton tool_btn_forward;
		private ToolStripButton tool_btn_refresh;
		private ToolStripComboBox tool_combo_address;
		private ToolStripButton tool_btn_go;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripTextBox tool_txt_search;
		private ToolStripButton tool_btn_search;
		private MenuStrip menu_main;
		private ToolStripMenuItem menu_file;
		private ToolStripButton tool_btn_add;
		private ToolStripMenuItem menu_edit;
		private ToolStripMenuItem menu_help;
		private ToolStripMenuItem menu_help_about;
		private NotifyIcon notify_icon;
		private ContextMenuStrip notify_menu;
		private ToolStripMenuItem menu_notify_exit;
		private ToolStripMenuItem menu_file_exit;

		public SwiftBrowser()
		{
			InitializeComponent();

			// Runs after InitializeComponent, so it replaces the designer's window title.
			Text = "离线浏览器 - " + GlobalConfig.Version;
		}
		
		/// <summary>
		/// A close that an exit menu has already confirmed (_intentExit) goes ahead; every other
		/// close path asks for confirmation here, and answering anything but Yes cancels the close.
		/// </summary>
		void SwiftBrowser_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (_intentExit)
				return;
			DialogResult res = MessageBox.Show("确认退出吗?", "确认退出", MessageBoxButtons.YesNo);
			if (res != DialogResult.Yes) {
				e.Cancel = true;
				return;
			}
		}

		void SwiftBrowser_SizeChanged(object sender, EventArgs e)
		{
			
		}

		void SwiftBrowser_Load(object sender, EventArgs e)
		{
			add_page_to_tab(_home_url);
		}

		void add_page_to_tab(string url, bool pure_add=false)
		{
			// 如果有存在就转到对应的标签页
			if (!pure_add)
			{
				for (int i = 0; i < tab_main.TabPages.Count; ++i)
				{
					TabPage t = tab_main.TabPages[i];
					AxWebBrowser existing = t.Controls[0] as AxWebBrowser;
					if (existing != null && existing.Document != null)
					{
						string tab_url = (existing.Document as IHTMLDocument2).url;
						if (tab_url.Equals(url))
						{
							tab_main.SelectedTab = t;
							return;
						}
					}
				}
			}
			
			// 添加标签页
			TabPage page = new TabPage();
			// A placeholder title that browser_DocumentComplete replaces with the page title.
			page.Text     = "加载中...(双击关闭)";
			page.Width  = tab_main.Width;
			page.Height = tab_main.Height;
			page.Anchor = (AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Bottom);
			Rectangle client_rect = page.ClientRectangle;
			
			// 网页控件
			AxWebBrowser browser = new AxWebBrowser();
			// The browser starts at the page's client size, and its anchors keep it filling the
			// page on resize.
			browser.Width  = client_rect.Width;
			browser.Height = client_rect.Height;
			browser.Anchor = (AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Bottom);
			browser.NewWindow3 += new DWebBrowserEvents2_NewWindow3EventHandler(browser_NewWindow3);
			browser.DocumentComplete += new DWebBrowserEvents2_DocumentCompleteEventHandler(browser_DocumentComplete);
			browser.BeforeNavigate2 += new DWebBrowserEvents2_BeforeNavigate2EventHandler(browser_BeforeNavigate2);
			// The browser must be the page's first control, because every other handler finds it
			// through Controls[0].
			page.Controls.Add(browser);
			tab_main.Controls.Add(page);
			browser.Navigate(url);
			tab_main.SelectedTab = page;
		}
		
		void browser_BeforeNavigate2(object sender, DWebBrowserEvents2_BeforeNavigate2Event e)
		{
			AxWebBrowser curBrowser = sender as AxWebBrowser;
			if (curBrowser == null)
				return;
			
			// Setting Silent before each navigation suppresses the control's script-error and
			// other dialogs for that browser.
			curBrowser.Silent = true;
		}
		
		/// <summary>
		/// On each completed document, the owning tab is retitled with the document title plus the
		/// double-click hint, and the address box is set to the completed URL.
		/// </summary>
		void browser_DocumentComplete(object sender, DWebBrowserEvents2_DocumentCompleteEvent e)
		{
			AxWebBrowser curBrowser = sender as AxWebBrowser;
			if (curBrowser == null)
				return;
			TabPage page = curBrowser.Parent as TabPage;
			if (page == null)
				return;
			// 设置标签
			page.Text = (curBrowser.Document as IHTMLDocument2).title+"(双击关闭)";
			// 设置地址栏
			tool_combo_address.Text = e.uRL as string;
			HistoryMgr.instance.add_address_to_history(e.uRL as string);
		}
		
		void browser_NewWindow3(object sender, DWebBrowserEvents2_NewWindow3Event e)
		{
			// Cancelling stops every pop-up window, so a link either goes to a handler or opens as
			// a tab in this form.
			e.cancel = true;
			
			bool handled = false;
			string url = e.bstrUrl;
			
			AxWebBrowser browser = sender as AxWebBrowser;
			
			// Patterns are tested in this order. A game URL of the form /astd/<digits>/game also
			// launches the configuration tool. A handler returns false when there is no browser,
			// the account id is 0 or less, there is no document, or a fee host check fails.
			if (url.Contains("/astd/acc_push_conf?accid="))
			{
				handled = handle_push_config(url, browser);
			}
			else if (url.Contains("/astd/acc_login_self?accid="))
			{
				handled = handle_self_login(url, browser);
			}
			else if (url.Contains("/astd/online_fee"))
			{
				handled = handle_fee(url, browser);
			}
			else if (Regex.IsMatch(url, @"/astd/\d+/game"))
			{
				handled = handle_push_config(url, browser);
			}
			
			// 不处理则跳到新标签页
			if (!handled)
			{
				add_page_to_tab(url);
			}
		}

		int generate_acc_id(string url)
		{
			int accid = 0;
			if (url.LastIndexOf('=')<0 || Regex.IsMatch(url, @"/astd/\d+/game"))
			{
				var m = Regex.Match(url, @"/astd/(\d+)/game");
				if (!m.Success) return accid;
				int.TryParse(m.Groups[1].Value, out accid);
				return accid;
			}

			string accid_text = url.Substring(url.LastIndexOf('=') + 1);
			int.TryParse(accid_text, out accid);
			return accid;
		}

		/// <summary>
		/// The credentials are added only to an absolute http or https URL whose host equals the
		/// requesting page's host, compared case-insensitively.
		/// </summary>
		bool handle_fee(string url, AxWebBrowser browser)
		{
			if (browser == null) return false;

			int accid = this.generate_acc_id(url);
			if (accid <= 0) return false;

			Uri fee_uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out fee_uri)
				|| (fee_uri.Scheme != Uri.UriSchemeHttp && fee_uri.Scheme != Uri.UriSchemeHttps))
				return false;
			
			int uid = 0;
			string suid = "";
			string uauth = "";
			var document = browser.Document as IHTMLDocument2;
			if (document == null) return false;

			// 只把凭据带给当前页面所在的站点
			Uri page_uri;
			if (!Uri.TryCreate(document.url, UriKind.Absolute, out page_uri)
				|| !string.Equals(page_uri.Host, fee_uri.Host, StringComparison.OrdinalIgnoreCase))
				return false;
			List<Cookie> cookies = CommonUtils.generateCookies(document.cookie);
			foreach (var cookie in cookies)
			{
				if (cookie.Name == "uid")
				{
					suid = cookie.Value;
				}
				else if (cookie.Name == "uau")
				{
					uauth = cookie.Value;
				}
			}

			// A missing or non-numeric uid cookie leaves uid at 0, and that value is still sent.
			int.TryParse(suid, out uid);
			string auth_url = url;
			if (url.IndexOf('?') >= 0)
			{
				auth_url += string.Format("&uid={0}&uau={1}", uid, uauth);
			} else
			{
				auth_url += string.Format("?uid={0}&uau={1}", uid, uauth);
			}

			// Passing a URL to Process.Start opens it in the system's default browser.
			Process.Start(auth_url);
			return true;
		}
		
		bool handle_push_config(string url, AxWebBrowser browser)
		{
			if (browser == null) return false;

			int accid = this.generate_acc_id(url);
			if (accid <= 0) return false;
			
			int uid = 0;
			string suid = "";
			string uauth = "";
			var document = browser.Document as IHTMLDocument2;
			if (document == null) return false;
			// If a cookie name appears more than once, the later value overwrites the earlier one.
			List<Cookie> cookies = CommonUtils.generateCookies(document.cookie);
			foreach (var cookie in cookies)
			{
				if (cookie.Name == "uid")
				{
					suid = cookie.Value;
				} 
				else if (cookie.Name == "uau")
				{
					uauth = cookie.Value;
				}
			}

			int.TryParse(suid, out uid);
			
			// Returns true even if the launch fails, because start_config reports its own error
			// and the URL should not also open in a tab.
			start_config(uid, uauth, accid);
			
			return true;
		}

		bool handle_self_login(string url, AxWebBrowser browser)
		{
			if (browser == null) return false;

			int accid = this.generate_acc_id(url);
			if (accid <= 0) return false;
			
			int uid = 0;
			string suid = "";
			string uauth = "";
			var document = browser.Document as IHTMLDocument2;
			if (document == null) return false;
			List<Cookie> cookies = CommonUtils.generateCookies(document.cookie);
			foreach (var cookie in cookies)
			{
				if (cookie.Name == "uid")
				{
					suid = cookie.Value;
				} 
				else if (cookie.Name == "uau")
				{
					uauth = cookie.Value;
				}
			}

			int.TryParse(suid, out uid);
			var dlg = new SelfLoginForm();
			dlg.setInfo(uid, uauth, accid);
			// The modal dialog blocks this handler until the user closes it.
			dlg.ShowDialog();
			return true;
		}
			
		/// <summary>
		/// Starts aso.exe from the application's base directory with the arguments uid "uauth"
		/// accid. Quotes and backslashes are stripped so the token stays one quoted argument: uid
		/// 7, uauth a"b, accid 5 gives 7 "ab" 5. A null uauth becomes "".
		/// </summary>
		void start_config(int uid, string uauth, int accid)
		{
			ProcessStartInfo psi = new ProcessStartInfo();
			psi.FileName = "aso.exe";
			psi.WorkingDirectory = System.AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
			psi.WindowStyle = ProcessWindowStyle.Normal;
			psi.Arguments = string.Format("{0} \"{1}\" {2}", uid, (uauth ?? "").Replace("\"", "").Replace("\\", ""), accid);

			try
			{
				Process.Start(psi);
			} catch (Exception ex)
			{
				UiUtils.getInstance().error("启动配置失败, 请联系管理员, " + ex.Message);
			}
		}

		void close_page_of_tab(TabPage page)
		{
			// Removes the browser first, then detaches the page from the tab control, and disposes
			// both.
			Control browser = page.Controls[0];
			page.Controls.RemoveAt(0);
			tab_main.Controls.Remove(page);
			browser.Dispose();
			page.Dispose();
		}
		
		void tab_main_DoubleClick(object sender, EventArgs e)
		{	
			TabPage page = tab_main.SelectedTab;
			if (page == null)
				return;
			// The last remaining tab is blanked instead of closed, so the form always keeps a tab
			// with a browser.
			if (tab_main.Controls.Count == 1) {
				AxWebBrowser c = page.Controls[0] as AxWebBrowser;
				if (c != null)
				{
					c.Navigate("about:blank");
					return;
				}
				return;
			}
			
			close_page_of_tab(page);
		}

		void toolbar_main_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			// Looks up the browser of the selected tab.
			AxWebBrowser b = tab_main.SelectedTab.Controls[0] as AxWebBrowser;
			if (b == null)
				return;
			
			if (e.ClickedItem == tool_btn_back) {
				b.GoBack();
			} else if (e.ClickedItem == tool_btn_forward) {
				b.GoForward();
			} else if (e.ClickedItem == tool_btn_refresh) {
				b.CtlRefresh();
			} else if (e.ClickedItem == tool_btn_go) {
				b.Navigate(tool_combo_address.Text);
			} else if (e.ClickedItem == tool_btn_search) {
				// EscapeUriString encodes the search text before it is placed in the query string.
				b.Navigate(string.Format("http://www.baidu.com/s?wd={0}", Uri.EscapeUriString(tool_txt_search.Text)));
			} else if (e.ClickedItem == tool_btn_add) {
				// pure_add forces a new home tab even when one is already open.
				add_page_to_tab(_home_url, true);
			}
		}

		void tool_combo_address_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Enter arrives as '\r' and navigates the current tab to the typed address.
			if (e.KeyChar == '\r') {
				AxWebBrowser b = tab_main.SelectedTab.Controls[0] as AxWebBrowser;
				if (b == null)
					return;
				b.Navigate(tool_combo_address.Text);
			}
		}
		
		void tool_txt_search_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar == '\r') {
				AxWebBrowser b = tab_main.SelectedTab.Controls[0] as AxWebBrowser;
				if (b == null)
					return;
				b.Navigate(string.Format("http://www.baidu.com/s?wd={0}",Uri.EscapeUriString(tool_txt_search.Text)));
			}
		}

		void notify_icon_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			Show();
		}
		
		void menu_notify_exit_Click(object sender, EventArgs e)
		{
			DialogResult res = MessageBox.Show("确认退出吗?", "确认退出", MessageBoxButtons.YesNo);
			if (res == DialogResult.Yes) {
				_intentExit = true;
				Close();
			}
		}

		void menu_file_exit_Click(object sender, EventArgs e)
		{
			DialogResult res = MessageBox.Show("确认退出吗?", "确认退出", MessageBoxButtons.YesNo);
			if (res == DialogResult.Yes) {
				_intentExit = true;
				Close();
			}
		}

		/// <summary>
		/// Keeps the address box in step with the newly selected tab, skipping tabs whose document
		/// does not exist yet.
		/// </summary>
		void tab_main_SelectedIndexChanged(object sender, EventArgs e)
		{
			TabPage page = tab_main.SelectedTab;
			if (page == null)
				return;
			
			AxWebBrowser b = page.Controls[0] as AxWebBrowser;
			if (b == null)
				return;
			
			if (b.Document == null)
				return;
			
			tool_combo_address.Text = (b.Document as IHTMLDocument2).url;
		}

		/// <summary>
		/// Draws the title in a box 5 pixels into the tab at y 5, sized from the tab rectangle minus
		/// 15 by 2. For a 150-pixel tab that box is 135 wide, and a red 25x20 frame starts 135 pixels
		/// from the tab's left edge with the close image at its corner. Any exception is shown in a
		/// message box.
		/// </summary>
		void tab_main_DrawItem(object sender, DrawItemEventArgs e)
		{
			try{
				// 获取标签页区域
				Rectangle r = tab_main.GetTabRect(e.Index);
				// 绘制当前标签标题
				if (!string.IsNullOrEmpty(tab_main.TabPages[e.Index].Text))
				{
					Rectangle focusRect = new Rectangle();
					focusRect.X = r.X + 5;
					focusRect.Y = 5;
					focusRect.Width = (r.Width - 15);
					focusRect.Height = (r.Height - 2);
					StringFormat sf = new StringFormat();
					sf.Alignment = StringAlignment.Near;
					sf.LineAlignment = StringAlignment.Near;
					e.Graphics.DrawString(tab_main.TabPages[e.Index].Text, this.Font, 
					                      SystemBrushes.ControlText, focusRect, sf);
					
					// 绘制标签页上的关闭按钮背景
					using (Pen p = new Pen(Color.Red)) {
						r.Offset(r.Width - 15, 2);
						r.Width = 25;
						r.Height = 20;
						e.Graphics.DrawRectangle(p, r);
					}
					// 绘制标签页上的关闭按钮图片
					Point topPoint = new Point(r.X, r.Y);
					e.Graphics.DrawImage(Resources.btnClose, topPoint);
				}
			}catch(Exception ex){
				MessageBox.Show(ex.Message, "ExpTab控件已崩溃", MessageBoxButtons.OK);
			}
		}
		
		void tab_main_MouseClick(object sender, MouseEventArgs e)
		{
			
		}

		void menu_help_about_Click(object sender, EventArgs e)
		{
			
		}

		/// <summary>
		/// Disposes the designer-created components, such as the tray icon and its menu, before the
		/// form itself.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Of the toolbar items, only add and refresh stay visible, and the main menu is hidden
		/// entirely. The fixed 150x25 tab size gives the owner-drawn titles their space.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(SwiftBrowser));
			this.tab_main = new TabControl();
			this.toolbar_main = new ToolStrip();
			this.tool_btn_add = new ToolStripButton();
			this.tool_btn_back = new ToolStripButton();
			this.tool_btn_forward = new ToolStripButton();
			this.tool_btn_refresh = new ToolStripButton();
			this.tool_combo_address = new ToolStripComboBox();
			this.tool_btn_go = new ToolStripButton();
			this.toolStripSeparator1 = new ToolStripSeparator();
			this.tool_txt_search = new ToolStripTextBox();
			this.tool_btn_search = new ToolStripButton();
			this.menu_main = new MenuStrip();
			this.menu_file = new ToolStripMenuItem();
			this.menu_edit = new ToolStripMenuItem();
			this.menu_help = new ToolStripMenuItem();
			this.menu_help_about = new ToolStripMenuItem();
			this.menu_file_exit = new ToolStripMenuItem();
			this.notify_icon = new NotifyIcon(this.components);
			this.notify_menu = new ContextMenuStrip(this.components);
			this.menu_notify_exit = new ToolStripMenuItem();
			this.toolbar_main.SuspendLayout();
			this.menu_main.SuspendLayout();
			this.notify_menu.SuspendLayout();
			this.SuspendLayout();
			// 
			// tab_main
			// 
			this.tab_main.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.tab_main.DrawMode = TabDrawMode.OwnerDrawFixed;
			this.tab_main.ItemSize = new Size(150, 25);
			this.tab_main.Location = new Point(3, 41);
			this.tab_main.Name = "tab_main";
			this.tab_main.SelectedIndex = 0;
			this.tab_main.ShowToolTips = true;
			this.tab_main.Size = new Size(1004, 610);
			this.tab_main.SizeMode = TabSizeMode.Fixed;
			this.tab_main.TabIndex = 3;
			this.tab_main.SelectedIndexChanged += new EventHandler(this.tab_main_SelectedIndexChanged);
			this.tab_main.DoubleClick += new EventHandler(this.tab_main_DoubleClick);
			this.tab_main.DrawItem += new DrawItemEventHandler(this.tab_main_DrawItem);
			// 
			// toolbar_main
			// 
			this.toolbar_main.AutoSize = false;
			this.toolbar_main.ImageScalingSize = new Size(48, 48);
			this.toolbar_main.Items.AddRange(new ToolStripItem[] {
				this.tool_btn_add,
				this.tool_btn_back,
				this.tool_btn_forward,
				this.tool_btn_refresh,
				this.tool_combo_address,
				this.tool_btn_go,
				this.toolStripSeparator1,
				this.tool_txt_search,
				this.tool_btn_search});
			this.toolbar_main.Location = new Point(0, 0);
			this.toolbar_main.Name = "toolbar_main";
			this.toolbar_main.Size = new Size(1008, 38);
			this.toolbar_main.TabIndex = 4;
			this.toolbar_main.Text = "toolStrip1";
			this.toolbar_main.ItemClicked += new ToolStripItemClickedEventHandler(this.toolbar_main_ItemClicked);
			// 
			// tool_btn_add
			// 
			this.tool_btn_add.Image = Resources.img_add;
			this.tool_btn_add.ImageScaling = ToolStripItemImageScaling.None;
			this.tool_btn_add.ImageTransparentColor = Color.Magenta;
			this.tool_btn_add.Name = "tool_btn_add";
			this.tool_btn_add.Size = new Size(92, 35);
			this.tool_btn_add.Text = "新标签页";
			// 
			// tool_btn_back
			// 
			this.tool_btn_back.BackColor = Color.Transparent;
			this.tool_btn_back.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tool_btn_back.Image = (Image)resources.GetObject("tool_btn_back.Image");
			this.tool_btn_back.ImageScaling = ToolStripItemImageScaling.None;
			this.tool_btn_back.ImageTransparentColor = Color.Magenta;
			this.tool_btn_back.Name = "tool_btn_back";
			this.tool_btn_back.Size = new Size(36, 35);
			this.tool_btn_back.Text = "后退";
			this.tool_btn_back.Visible = false;
			// 
			// tool_btn_forward
			// 
			this.tool_btn_forward.BackColor = Color.Transparent;
			this.tool_btn_forward.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tool_btn_forward.Image = (Image)resources.GetObject("tool_btn_forward.Image");
			this.tool_btn_forward.ImageScaling = ToolStripItemImageScaling.None;
			this.tool_btn_forward.ImageTransparentColor = Color.Magenta;
			this.tool_btn_forward.Name = "tool_btn_forward";
			this.tool_btn_forward.Size = new Size(36, 35);
			this.tool_btn_forward.Text = "前进";
			this.tool_btn_forward.Visible = false;
			// 
			// tool_btn_refresh
			// 
			this.tool_btn_refresh.BackColor = Color.Transparent;
			this.tool_btn_refresh.Image = (Image)resources.GetObject("tool_btn_refresh.Image");
			this.tool_btn_refresh.ImageScaling = ToolStripItemImageScaling.None;
			this.tool_btn_refresh.ImageTransparentColor = Color.Magenta;
			this.tool_btn_refresh.Name = "tool_btn_refresh";
			this.tool_btn_refresh.Size = new Size(68, 35);
			this.tool_btn_refresh.Text = "刷新";
			// 
			// tool_combo_address
			// 
			this.tool_combo_address.Name = "tool_combo_address";
			this.tool_combo_address.Size = new Size(300, 38);
			this.tool_combo_address.Visible = false;
			this.tool_combo_address.KeyPress += new KeyPressEventHandler(this.tool_combo_address_KeyPress);
			// 
			// tool_btn_go
			// 
			this.tool_btn_go.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tool_btn_go.Image = (Image)resources.GetObject("tool_btn_go.Image");
			this.tool_btn_go.ImageScaling = ToolStripItemImageScaling.None;
			this.tool_btn_go.ImageTransparentColor = Color.Magenta;
			this.tool_btn_go.Name = "tool_btn_go";
			this.tool_btn_go.Size = new Size(36, 35);
			this.tool_btn_go.Text = "马上导航";
			this.tool_btn_go.Visible = false;
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new Size(6, 38);
			// 
			// tool_txt_search
			// 
			this.tool_txt_search.Name = "tool_txt_search";
			this.tool_txt_search.Size = new Size(150, 38);
			this.tool_txt_search.Visible = false;
			this.tool_txt_search.KeyPress += new KeyPressEventHandler(this.tool_txt_search_KeyPress);
			// 
			// tool_btn_search
			// 
			this.tool_btn_search.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tool_btn_search.Image = (Image)resources.GetObject("tool_btn_search.Image");
			this.tool_btn_search.ImageScaling = ToolStripItemImageScaling.None;
			this.tool_btn_search.ImageTransparentColor = Color.Magenta;
			this.tool_btn_search.Name = "tool_btn_search";
			this.tool_btn_search.Size = new Size(36, 35);
			this.tool_btn_search.Text = "用百度搜索";
			this.tool_btn_search.Visible = false;
			// 
			// menu_main
			// 
			this.menu_main.Items.AddRange(new ToolStripItem[] {
				this.menu_file,
				this.menu_edit,
				this.menu_help,
				this.menu_file_exit});
			this.menu_main.Location = new Point(0, 0);
			this.menu_main.Name = "menu_main";
			this.menu_main.Size = new Size(1008, 25);
			this.menu_main.TabIndex = 5;
			this.menu_main.Text = "menuStrip1";
			this.menu_main.Visible = false;
			// 
			// menu_file
			// 
			this.menu_file.Name = "menu_file";
			this.menu_file.Size = new Size(44, 21);
			this.menu_file.Text = "文件";
			// 
			// menu_edit
			// 
			this.menu_edit.Name = "menu_edit";
			this.menu_edit.Size = new Size(44, 21);
			this.menu_edit.Text = "编辑";
			// 
			// menu_help
			// 
			this.menu_help.DropDownItems.AddRange(new ToolStripItem[] {
				this.menu_help_about});
			this.menu_help.Name = "menu_help";
			this.menu_help.ShortcutKeyDisplayString = "";
			this.menu_help.ShortcutKeys = (Keys.Alt | Keys.H);
			this.menu_help.Size = new Size(44, 21);
			this.menu_help.Text = "帮助";
			// 
			// menu_help_about
			// 
			this.menu_help_about.Name = "menu_help_about";
			this.menu_help_about.ShortcutKeyDisplayString = "";
			this.menu_help_about.Size = new Size(100, 22);
			this.menu_help_about.Text = "关于";
			this.menu_help_about.Click += new EventHandler(this.menu_help_about_Click);
			// 
			// menu_file_exit
			// 
			this.menu_file_exit.Name = "menu_file_exit";
			this.menu_file_exit.Size = new Size(44, 21);
			this.menu_file_exit.Text = "退出";
			this.menu_file_exit.Click += new EventHandler(this.menu_file_exit_Click);
			// 
			// notify_icon
			// 
			this.notify_icon.BalloonTipIcon = ToolTipIcon.Info;
			this.notify_icon.BalloonTipText = "DOOM浏览器在这儿";
			this.notify_icon.BalloonTipTitle = "DOOM浏览器在这儿";
			this.notify_icon.ContextMenuStrip = this.notify_menu;
			this.notify_icon.Icon = (Icon)resources.GetObject("notify_icon.Icon");
			this.notify_icon.Text = "离线浏览器";
			this.notify_icon.Visible = true;
			this.notify_icon.MouseDoubleClick += new MouseEventHandler(this.notify_icon_MouseDoubleClick);
			// 
			// notify_menu
			// 
			this.notify_menu.Items.AddRange(new ToolStripItem[] {
				this.menu_notify_exit});
			this.notify_menu.Name = "notify_menu";
			this.notify_menu.Size = new Size(101, 26);
			// 
			// menu_notify_exit
			// 
			this.menu_notify_exit.Name = "menu_notify_exit";
			this.menu_notify_exit.Size = new Size(100, 22);
			this.menu_notify_exit.Text = "退出";
			this.menu_notify_exit.Click += new EventHandler(this.menu_notify_exit_Click);
			// 
			// SwiftBrowser
			// 
			this.AutoScaleDimensions = new SizeF(6F, 12F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(1008, 654);
			this.Controls.Add(this.toolbar_main);
			this.Controls.Add(this.menu_main);
			this.Controls.Add(this.tab_main);
			this.Icon = (Icon)resources.GetObject("$this.Icon");
			this.Name = "SwiftBrowser";
			this.Text = "傲视管家离线浏览器";
			this.FormClosing += new FormClosingEventHandler(this.SwiftBrowser_FormClosing);
			this.Load += new EventHandler(this.SwiftBrowser_Load);
			this.SizeChanged += new EventHandler(this.SwiftBrowser_SizeChanged);
			this.toolbar_main.ResumeLayout(false);
			this.toolbar_main.PerformLayout();
			this.menu_main.ResumeLayout(false);
			this.menu_main.PerformLayout();
			this.notify_menu.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

	}
}
