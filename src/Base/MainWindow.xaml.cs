/*
 * Main launcher window, written as a WPF window class with a WinForms tray icon, embedded web
 * browsers and many event handlers. The constructor fills the size and memory lists and starts a
 * background task that loads the saved Java and game lists. That task then switches to the UI
 * thread to bind the lists and restore saved settings. A second background thread waits for the
 * task, fetches update data and then reveals the web hosts. Most handlers write one setting into
 * AppConfig.m_config and call AppConfig.Save right away, so the stored config follows every UI
 * change. Mod lists are reloaded off the UI thread through UIThread.MainUIThread.ThreadLoadMods,
 * and m_commbox_mod_select_ignore lets code change the mod selection without saving it.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

using System.Windows.Forms;
using System.Windows.Forms.Integration;

using System.Drawing;

using System.Management;

using System.Threading;
using System.Threading.Tasks;

using ExtendedWebBrowser;

using MCElf.Ui.Controls.WPF.Controls;
using System.Windows.Interop;
using RalnoRio.MCClient;

using System.Resources;

namespace Base
{
	using System.Windows.Media.Animation;
	using static App;

	/// <summary>
	/// MainWindow.xaml 的交互逻辑
	/// </summary>
	public partial class MainWindow
		: MahApps.Metro.Controls.MetroWindow
	{
		/// <summary>当前实例句柄</summary>
		public static MainWindow thisFrm = null;

		/// <summary>忽略Mod下拉菜单触发的事件</summary>
		public bool m_commbox_mod_select_ignore = false;

		/// <summary>
		/// Created with the window and set up by InitNotifyIcon; the Exit menu hides it before
		/// shutting the application down.
		/// </summary>
		public NotifyIcon notifyicon = new NotifyIcon();

		// if not enable, the login id does not use the last input email.
		private string last_email = "";

		/// <summary>读取游戏和Java列表的任务</summary>
		private Task load_setting_from_file;

		/// <summary>
		/// The order matters: load_setting_from_file must be assigned before InitUI, because the
		/// thread started by SleepLoadIE waits on it.
		/// </summary>
		public MainWindow()
		{
			// Set before anything else so code that reaches the window through the static field
			// finds this instance, including the UI-thread helpers initialised below.
			thisFrm = this;
			InitializeComponent();
			InitNotifyIcon();
			// 初始化主窗口代理
			UIThread.MainUIThread.MainUIThreadInit(thisFrm);
			// Both helpers receive the same window instance; start-game work later runs through
			// the second one.
			UIThread.MainUIStartGame.MainUIThreadInit(thisFrm);
			// The size and memory lists are filled here on the UI thread, before the load task's
			// UI callback restores saved indexes and text into them; UpdataConfigGameSizeComboBox
			// also needs at least three size entries.
			InitConfigGameSizeComboBox();
			InitConfigGameMemComboBox();
			// Created and then started, so the load runs on the thread pool while the constructor
			// goes on to InitUI.
			load_setting_from_file = new Task(LoadGameAndJavaList);
			load_setting_from_file.Start();
			// 初始化界面
			InitUI();
		}

		private void DataGridGameClient_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
		{
		}

		private void DataGridGameClient_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
		}

		/// <summary>加载配置信息</summary>
		private void LoadGameAndJavaList()
		{
			// The Java search and save only run when no saved Java list could be loaded. A list
			// that loads successfully is reused without its removed runtimes, and runtimes
			// installed since are not searched for.
			if (!SearchJava.Load())
			{
				// 搜索Java添加到列表
				SearchJava.SearchJavaSystemPath();
				// Runs after the system-path search, so runtimes from both searches are in the
				// list that Save writes.
				SearchJava.SearchJavaPathNowPath();
				// Saving here means the next start loads this list and skips the search entirely.
				SearchJava.Save();
			}
			// Game data is loaded on this background thread, before any control is bound to it.
			SearchGame.Load();
			SearchGame.LoadInit();
			// 返回到UI线程操作
			RalnoRio.MCClient.ClientRunCounter.Load();
			// Clients found under the working directory are looked up here, before the UI callback
			// reads the client list.
			SearchGame s1 = new SearchGame();
			s1.GetGameClientFromPath(Directory.GetCurrentDirectory());

			// Invoke blocks this thread until the UI work is done, so the download-state load and
			// the show animation below always run after the lists are bound. The client and Java
			// lists are bound before UpdataConfig because it selects items in those controls.
			Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Windows.Forms.MethodInvoker)delegate
			{
				// 进入UI线程进行UI修改
				UpdataClientList();
				// 更新Java列表
				UpdataJavaList();
				// 更新配置
				UpdataConfig();

				// Runs after UpdataConfig, so a matching client from the setup pack replaces the
				// saved selection; the grid change also reaches comboBoxGameClient through its
				// selection handler, which saves it.
				if (App.StartFrom == App.StartFromType.SetupPack)
				{
					EasyCounter.SetKey("Run " + App.SetupPackVersion);
					MCGAMECLIENT info = RalnoRio.MCClient.FindClientInfo.GetCurrentDirectoryVersion(App.SetupPackVersion, App.SetupPackVersionType);
					// A null result leaves the selection that UpdataConfig restored.
					if (info != null)
					{
						dataGridGameClient.SelectedItem = info;
					}
				}
			});
			// 加载已经安装文件状态
			UIThread.MainUIDownloadComplete.Load();
			// 信息加载完成
			{
				// Called from the background thread once the UI callback has returned.
				UIThread.MainUIThread.ShowFromSetupAnimation();
			}
		}

		/// <summary>
		/// 刷新浏览民皮肤下载列表
		/// </summary>
		public void UpdataWebBrowserSkin()
		{
			// The page chosen depends only on whether the skin tool's executable file exists on
			// disk.
			if (File.Exists(RalnoRio.MainUtil.MainWebBrowserSkin.mElfSkinExe))
			{
				webSkin.Navigate("http://www.launcher-home.example/archives/category/skin");
			}
			else
			{
				webSkin.Navigate("http://www.launcher-home.example/archives/category/skin/download");
			}
		}

		/// <summary>网页加载</summary>
		private void InitUI()
		{
			//启动网页
			webResource.Navigate(MainWebBrowserRes.maincode_url);
			// Both browsers start loading here, but their hosts are made visible only by the
			// thread in SleepLoadIE.
			webIndex.Navigate(MainWebBrowserIndex.maincode_url);
			UpdataWebBrowserSkin();
			// Returns at once; the wait and the update check happen on its own thread.
			SleepLoadIE();
			// Hidden rather than collapsed, so the download area keeps its layout space.
			gridDownload.Visibility = Visibility.Hidden;
			// The version text is set once at start-up.
			textBlockSoftVersion.Text = SoftVersion.GetVersionText();
		}

		#region 游戏与Mod相关界面

		/// <summary>刷新游戏列表</summary>
		public void UpdataClientList()
		{
			// The same array instance is bound to the grid and to both combo boxes, so an index in
			// one matches an index in the others.
			MCGAMECLIENT[] game = SearchGame.GetAllMinecraft();
			// Clearing first makes the grid rebind even when the same array comes back, because
			// assigning an identical value raises no change.
			dataGridGameClient.ItemsSource = null;
			dataGridGameClient.ItemsSource = game;
			comboBoxGameClient.DisplayMemberPath = "MinecraftName";
			comboBoxGameClient.ItemsSource = game;

			//加载item
			comboBoxGameClientMods.DisplayMemberPath = "MinecraftName";
			comboBoxGameClientMods.ItemsSource = game;

			// For three clients this gives "共3个"; an empty list replaces the text below.
			textBlockClientCount.Text = "共" + game.Length.ToString() + "个";
			// With no clients the mod grid and mod count are cleared, since no client can own
			// them.
			if (game.Length == 0)
			{
				dataGridGameMods.ItemsSource = null;
				textBlockClientCount.Text = "暂无可用游戏";
				textBlockClientModsCount.Text = "";
			}
		}

		/// <summary>排序刷新游戏列表</summary>
		public void UpdataClientListFromSort()
		{
			// Unlike UpdataClientList, the mod combo box keeps its earlier array and the grid is
			// not cleared before rebinding.
			MCGAMECLIENT[] game = SearchGame.GetAllMinecraft();
			dataGridGameClient.ItemsSource = game;
			comboBoxGameClient.DisplayMemberPath = "MinecraftName";
			comboBoxGameClient.ItemsSource = game;
			textBlockClientCount.Text = "共" + game.Length.ToString() + "个";
			if (game.Length == 0)
			{
				dataGridGameMods.ItemsSource = null;
				textBlockClientCount.Text = "暂无可用游戏";
				textBlockClientModsCount.Text = "";
			}
		}

		/// <summary>刷新Mod列表</summary>
		public void UpdataUIModList()
		{
			MCGAMECLIENT game = null;
			// Reads the selection on the UI thread; when called from the UI thread the delegate
			// runs inline, and from another thread the call waits for it.
			Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Windows.Forms.MethodInvoker)delegate
			{
				// 进入UI线程进行UI修改
				game = (MCGAMECLIENT)comboBoxGameClientMods.SelectedItem;
			});
			//后台线程
			Task taskModsUpdata = new Task(UIThread.MainUIThread.ThreadLoadMods, game,
				TaskCreationOptions.PreferFairness | TaskCreationOptions.LongRunning | TaskCreationOptions.AttachedToParent);
			// The selected client, or null when nothing is selected, is passed as the task state
			// to ThreadLoadMods.
			taskModsUpdata.Start();
		}

		/// <summary>在子线程中刷新mod列表</summary>
		public void UpdataUIModListFromThread()
		{
			// Same lookup as UpdataUIModList, but ThreadLoadMods then runs on the calling thread,
			// so the call returns only after the load finishes.
			MCGAMECLIENT game = null;
			Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Windows.Forms.MethodInvoker)delegate
			{
				// 进入UI线程进行UI修改
				game = (MCGAMECLIENT)comboBoxGameClientMods.SelectedItem;
			});
			//后台直接调用
			UIThread.MainUIThread.ThreadLoadMods(game);
		}

		/// <summary>刷新Mod列表</summary>
		/// <param name="_mods"></param>
		public void UpdataModList(Object[] _mods)
		{
			// Touches a control, so callers on other threads must marshal to the UI thread first.
			dataGridGameMods.ItemsSource = _mods;
		}

		#region 托盘图标及其状态

		/// <summary>
		/// Called once from the constructor; calling it again would attach the click handlers a
		/// second time.
		/// </summary>
		public void InitNotifyIcon()
		{
			//设置托盘的各个属性
			notifyicon.Text = "RalnoRio";
			// The tray icon is the one associated with the running executable.
			notifyicon.Icon = System.Drawing.Icon.ExtractAssociatedIcon(System.Windows.Forms.Application.ExecutablePath);
			notifyicon.Visible = true;

			// A single click toggles the window and a double click only restores it; both events
			// arrive for a double click.
			notifyicon.MouseClick += new System.Windows.Forms.MouseEventHandler(InitNotify_MouseClick);
			notifyicon.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(Notifyicon_MouseDoubleClick);

			//设置菜单项
			System.Windows.Forms.MenuItem menuAbout = new System.Windows.Forms.MenuItem("关于(&A)");
			menuAbout.Name = "mnuAbout";
			menuAbout.Click += new EventHandler(InitNotify_Menu_Click);

			// Both menu items share one handler that tells them apart by Name, so these names must
			// match its case labels.
			System.Windows.Forms.MenuItem menuExit = new System.Windows.Forms.MenuItem("退出(&E)");
			menuExit.Name = "mnuExit";
			menuExit.Click += new EventHandler(InitNotify_Menu_Click);

			System.Windows.Forms.MenuItem[] menuItems = new System.Windows.Forms.MenuItem[] { menuAbout, menuExit };
			notifyicon.ContextMenu = new System.Windows.Forms.ContextMenu(menuItems);
		}

		/// <summary>
		/// For a double click, the first click has already toggled the window through
		/// InitNotify_MouseClick, so ShowThisWindow runs only when the window is still hidden here.
		/// </summary>
		private void Notifyicon_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (this.Visibility == Visibility.Visible)
			{
				return; // 防止鼠标双击托盘图标发生事件重叠
			}
			ShowThisWindow();
		}

		/// <summary>
		/// Restores from minimised, makes the window visible and pulls it to the front.
		/// </summary>
		private void ShowThisWindow()
		{
			this.WindowState = WindowState.Normal;
			this.Visibility = Visibility.Visible;
			// Topmost is switched on and straight off again, so the window comes to the front
			// without staying above other windows.
			this.Topmost = true;
			this.Activate();
			this.Topmost = false;
		}

		/// <summary>
		/// 菜单中点击事件
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void InitNotify_Menu_Click(object sender, EventArgs e)
		{
			// The sender is always one of the two items built in InitNotifyIcon, so the cast
			// holds.
			String str = ((System.Windows.Forms.MenuItem)sender).Name;
			switch (str)
			{
				case "mnuAbout":
					{
						// Opens the site through the shell's default handler.
						System.Diagnostics.Process.Start("http://www.launcher-home.example");
						break;
					}
				case "mnuExit":
					{
						// The icon is hidden before Shutdown so it does not remain in the tray
						// after the process exits.
						notifyicon.Visible = false;
						System.Windows.Application.Current.Shutdown();
						break;
					}
				default:
					{
						break;
					}
			}
		}

		/// <summary>
		/// 托盘图标点击事件
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void InitNotify_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Only the left button toggles; the right button is left to the tray context menu.
			if (e.Button == System.Windows.Forms.MouseButtons.Left)
			{
				if (this.Visibility == Visibility.Visible)
				{
					// Hidden rather than minimised, so the window leaves the taskbar until the
					// tray icon brings it back.
					this.Visibility = Visibility.Hidden;
				}
				else
				{
					this.Visibility = Visibility.Visible;
					this.Activate();
				}
			}
		}


		#endregion


		/// <summary>刷新Java列表</summary>
		public void UpdataJavaList()
		{
			// Rebinding keeps an existing selection; the restore below runs only when nothing is
			// selected yet.
			JAVA_VER[] javas = SearchJava.GetAllJavaVer();
			comboBoxJava.ItemsSource = javas;
			if (javas.Length != 0
				&& comboBoxJava.SelectedIndex == -1)
			{
				//保存的选择还在列表中就保留，否则自动选择
				comboBoxJava.SelectedIndex = AppConfig.m_config.configJavaIndex;
				// An index outside the list leaves SelectedIndex at -1; for example a saved index
				// of 3 with two runtimes falls through to AutoSelectJava.
				if (comboBoxJava.SelectedIndex == -1)
				{
					comboBoxJava.SelectedItem = SearchJava.AutoSelectJava();
				}
			}
		}

		#endregion

		/// <summary>窗口阴影加载</summary>
		private void XWindowShadow_Loaded(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>睡眠加载</summary>
		private void SleepLoadIE()
		{
			// The thread waits at least one second and until the load task ends, so the browser
			// hosts and the first-start window never appear before the lists exist.
			Thread setNavigateThread = new Thread(() =>
			{
				// The web hosts stay hidden for at least one second after start-up and until the
				// load task has finished. The update JSON is fetched on this background thread so
				// the UI thread does not block on the network.
				System.Threading.Thread.Sleep(1000);
				// WaitAny with one task simply waits for it and does not throw if the task
				// faulted.
				Task.WaitAny(load_setting_from_file);
				// 检查更新
				// 在UI线程中读取完成
				var json = Updata.ELFUpdata.GetUpdataJson();
				// The update check and the visibility changes touch controls, so they run on the
				// UI thread with the JSON already fetched.
				Dispatcher.Invoke(new Action(() =>
				{
					Updata.ELFUpdata.CheckUpdata(json);
					// The first-start window opens only when the game list is still empty once the
					// load task has filled m_mc_client_list.
					if (SearchGame.m_mc_client_list.Count == 0)
					{
						RalnoRio.Win.WinFirstStart.Load();
					}
					webIndexHost.Visibility = Visibility.Visible;
					webResourceHost.Visibility = Visibility.Visible;
					webSkinHost.Visibility = Visibility.Visible;
				}));
			});
			// As a background thread it does not keep the process alive if the window closes
			// during the wait.
			setNavigateThread.IsBackground = true;
			setNavigateThread.Start();
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>最大化</summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void XButton_Click(object sender, RoutedEventArgs e)
		{
			// Toggles between maximised and normal; a minimised window becomes maximised.
			if (this.WindowState == WindowState.Maximized)
				this.WindowState = System.Windows.WindowState.Normal;
			else
				this.WindowState = System.Windows.WindowState.Maximized;
		}

		/// <summary>窗退出</summary>
		private void XButton_WindowExit_Click(object sender, RoutedEventArgs e)
		{
			// Closing goes through the exit window rather than closing this one directly.
			RalnoRio.Win.WinExit.Load();
		}

		/// <summary>窗口最小化</summary>
		private void XButton_Click_2(object sender, RoutedEventArgs e)
		{
			// Minimised, not hidden, so the window stays on the taskbar.
			this.WindowState = WindowState.Minimized;
		}

		private void XButton_Click_4(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>界面搜集配置状态,已失效</summary>
		private void XButton_Click_3(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>配置界面载入</summary>
		private void checkBoxConfigOpen_Checked(object sender, RoutedEventArgs e)
		{
			//截图显示
			if (tabMain.SelectedIndex == 0)
			{
				// A WindowsFormsHost is drawn over any WPF element placed on it, so while the
				// config panel is open the live browser is hidden and a screenshot of it is shown
				// in its place. Tab indexes 0, 2 and 3 hold the index, resource and skin browsers;
				// tab 1 has none.
				imageIndex.Source = RalnoRio.MCWebBrowser.WebScreenshot.BrowserSnapShot(webIndex);
				webIndexHost.Visibility = Visibility.Hidden;
			}
			//截图显示
			if (tabMain.SelectedIndex == 2)
			{
				imageResource.Source = RalnoRio.MCWebBrowser.WebScreenshot.BrowserSnapShot(webResource);
				webResourceHost.Visibility = Visibility.Hidden;
			}
			//截图显示
			if (tabMain.SelectedIndex == 3)
			{
				imageSkin.Source = RalnoRio.MCWebBrowser.WebScreenshot.BrowserSnapShot(webSkin);
				webSkinHost.Visibility = Visibility.Hidden;
			}
		}

		/// <summary>配置界面关闭</summary>
		private void checkBoxConfigOpen_Unchecked(object sender, RoutedEventArgs e)
		{
			//取消截图显示
			if (tabMain.SelectedIndex == 0)
			{
				// Reverses the Checked handler for the current tab only; a tab switched while the
				// panel was open is reset by tabMain_SelectionChanged.
				imageIndex.Source = null;
				webIndexHost.Visibility = Visibility.Visible;
			}
			//取消截图显示
			if (tabMain.SelectedIndex == 2)
			{
				imageResource.Source = null;
				webResourceHost.Visibility = Visibility.Visible;
			}
			//取消截图显示
			if (tabMain.SelectedIndex == 3)
			{
				imageSkin.Source = null;
				webSkinHost.Visibility = Visibility.Visible;
			}
		}

		/// <summary>添加本地游戏</summary>
		private void btnAddLocalGame_Click(object sender, RoutedEventArgs e)
		{
			// Opens the add-game menu below the button from a left click.
			contextMenu.PlacementTarget = btnAddLocalGame;
			contextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
			contextMenu.IsOpen = true;
		}

		/// <summary>初始化并隐藏菜单</summary>
		private void btnAddLocalGame_Initialized(object sender, EventArgs e)
		{
			// Removing the button's own context menu stops a right click from opening it; the menu
			// opens only through btnAddLocalGame_Click.
			this.btnAddLocalGame.ContextMenu = null;
		}

		/// <summary>
		/// ComboBoxGameClient数据选择改变
		/// </summary>
		private void dataGridGameClient_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Deselection is not copied across; setting the combo box raises
			// comboBoxGameClient_SelectionChanged, which saves the choice.
			if (dataGridGameClient.SelectedIndex != -1)
			{
				comboBoxGameClient.SelectedItem = dataGridGameClient.SelectedItem;
			}
		}

		/// <summary>搜索Minecraft</summary>
		private void menuSearchGame_Click(object sender, RoutedEventArgs e)
		{
			// The value 0 is passed unchanged as the task state to ThreadSearchGame.
			int type = 0;

			Task taskSearchGame = new Task(UIThread.MainUIThread.ThreadSearchGame, type,
				TaskCreationOptions.PreferFairness | TaskCreationOptions.LongRunning | TaskCreationOptions.AttachedToParent);
			taskSearchGame.Start();
		}

		/// <summary>指定Minecraft</summary>
		private void menuSetGamePath_Click(object sender, RoutedEventArgs e)
		{
			//使用原创的选择路径方法，可以比较灵活的添加游戏
			FolderBrowserDialog folderBrowserDialog;
			folderBrowserDialog = new FolderBrowserDialog();
			folderBrowserDialog.ShowNewFolderButton = false;
			folderBrowserDialog.Description = "指定单个Minecraft主目录" + "\r\n" + "可以在0.0.7版本后" + "\r\n" + "自动识别版本文件名";
			// Cancelling the dialog leaves the list untouched.
			if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				SearchGame gm = new SearchGame();
				// Clients found under the chosen folder are looked up, and the list is rebound
				// straight after so they appear.
				gm.GetGameClientFromPath(folderBrowserDialog.SelectedPath);
				UpdataClientList();
			}
		}

		/// <summary>打开游戏文件夹</summary>
		private void btnOpenGamePath_Click(object sender, RoutedEventArgs e)
		{
			if (dataGridGameClient.SelectedIndex != -1)
			{
				try
				{
					// Items follows the grid's displayed order, so the index maps to the row the
					// user sees.
					MCGAMECLIENT game = (MCGAMECLIENT)dataGridGameClient.Items[dataGridGameClient.SelectedIndex];
					if (game != null)
					{
						if (game.MinecraftPath != null)
						{
							string path = game.MinecraftPath;
							// Opens Explorer at the client's folder.
							System.Diagnostics.Process.Start("explorer.exe", path);
						}
					}
				}
				catch (Exception ex)
				{

				}
			}
		}

		private void btnDelGame_Click(object sender, RoutedEventArgs e)
		{
		}

		private void menuDelGameList_Click(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// 改变游戏版本保存配置
		/// </summary>
		private void comboBoxGameClient_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// The index is saved even when it is -1, but the jar path only changes when an item is
			// selected, so clearing the box keeps the last jar path.
			AppConfig.m_config.mainGameIndex = comboBoxGameClient.SelectedIndex;
			if (comboBoxGameClient.SelectedItem != null)
			{
				// 从下拉框获取选择项
				AppConfig.m_config.mainGameJarPath = ((MCGAMECLIENT)(comboBoxGameClient.SelectedItem)).MinecraftJarFile;
			}
			// Saved on every change, including changes made while restoring settings in
			// UpdataConfig.
			AppConfig.Save();
		}

		/// <summary>刷新个人头像</summary>
		public void UpdataHeadImage()
		{
			// An empty or null name leaves the current image in place.
			if (!String.IsNullOrEmpty(AppConfig.m_config.headImageName))
			{
				// The image is loaded from the application's embedded HeadImage resources by file
				// name.
				this.imagePlayer.Source = new BitmapImage(new Uri(@"pack://application:,,,/RalnoRio;component/Resources/HeadImage/" + AppConfig.m_config.headImageName));
			}
		}


		/// <summary>初始化各个界面，加载设置</summary>
		public void UpdataConfig()
		{
			//根据JAR路径查找
			MCGAMECLIENT client = RalnoRio.MCClient.FindClientInfo.JarFileExist(AppConfig.m_config.mainGameJarPath);

			// A null result from JarFileExist selects nothing here and leads to the fallback to
			// the first client below.
			dataGridGameClient.SelectedItem = client;
			comboBoxGameClient.SelectedItem = client;

			//读取Java版本列表
			comboBoxJava.SelectedIndex = AppConfig.m_config.configJavaIndex;

			//读取游戏界面大小
			this.comboBoxGameSize.SelectedIndex = AppConfig.m_config.mainGameSizeIndex;

			//备份Mod配置
			m_commbox_mod_select_ignore = true;
			// The ignore flag stops the mod handler from saving this restored index and from
			// changing the start-game client; the mod list is still loaded.
			comboBoxGameClientMods.SelectedIndex = AppConfig.m_config.mainGameModsIndex;
			m_commbox_mod_select_ignore = false;

			//登录模式
			comboBoxLoginMode.SelectedIndex = AppConfig.m_config.configLoginModeIndex;

			//游戏版本
			if (comboBoxGameClient.SelectedIndex == -1
				&& comboBoxGameClient.ItemsSource != null)
			{
				// Used when the saved jar path matched no client; on an empty list this leaves the
				// selection at -1.
				comboBoxGameClient.SelectedIndex = 0;
			}

			//Java版本
			if (comboBoxJava.SelectedIndex == -1)
			{
				// AutoSelectJava may return null, and then the box stays empty.
				JAVA_VER java = SearchJava.AutoSelectJava();
				if (java != null)
				{
					comboBoxJava.SelectedItem = java;
				}
			}
			//内存
			comboBoxGameMem.Text = TextCheckAndReturn(AppConfig.m_config.configMemory.ToString());
			//玩家界面大小
			textGameX.Text = TextCheckAndReturn(AppConfig.m_config.configGameSizeWidth.ToString());
			// Numbers pass through TextCheckAndReturn as text, which only guards null or blank
			// strings.
			textGameY.Text = TextCheckAndReturn(AppConfig.m_config.configGameSizeHigh.ToString());

			//玩家登录名
			textPlayerName.Text = TextCheckAndReturn(AppConfig.m_config.configLoginPlayerName);
			// The restored e-mail is shown even when the login mode is offline.
			textEMail.Text = TextCheckAndReturn(AppConfig.m_config.configLoginEMail);

			//玩家头像
			UpdataHeadImage();

			//更新界面选择
			UpdataConfigGameSizeComboBox();
		}

		/// <summary>如果null或空字符串，则返回""</summary>
		public string TextCheckAndReturn(String _str)
		{
			// Whitespace-only text counts as empty, so "  " gives "" and a null gives "".
			if (String.IsNullOrWhiteSpace(_str))
			{
				return "";
			}
			return _str;
		}

		/// <summary>界面选择游戏内存最大值初始化</summary>
		public void InitConfigGameMemComboBox()
		{
			//添加内存选择
			if (MCSysem.Is64BitSys())
			{
				// On a 64-bit system the order becomes 2048, 3072, 5120, 10240, 512, 1024, 1536;
				// on other systems only the last three are added.
				comboBoxGameMem.Items.Add("2048");
				comboBoxGameMem.Items.Add("3072");
				comboBoxGameMem.Items.Add("5120");
				comboBoxGameMem.Items.Add("10240");
			}
			comboBoxGameMem.Items.Add("512");
			comboBoxGameMem.Items.Add("1024");
			comboBoxGameMem.Items.Add("1536");
			// The suggested value is compared as text; for example 1024 is already in the list and
			// is not added, while 4096 is inserted at the top.
			String system_jvm_mem_advise_max = GetMemory.GetAutoMem().ToString();
			if (comboBoxGameMem.Items.IndexOf(system_jvm_mem_advise_max) == -1)
			{
				comboBoxGameMem.Items.Insert(0, system_jvm_mem_advise_max);
			}
		}

		/// <summary>界面选择游戏初始化</summary>
		public void InitConfigGameSizeComboBox()
		{
			//添加游戏界面选择
			comboBoxGameSize.Items.Add(new MCGAMESIZE { size_name = "窗口适应", cmd = "" });
			// Positions are fixed: index 2 is the custom entry rewritten by
			// UpdataConfigGameSizeComboBox, and the saved mainGameSizeIndex refers to these
			// positions. Each command starts with a space so it can be appended directly, and the
			// first entry adds no size arguments.
			comboBoxGameSize.Items.Add(new MCGAMESIZE { size_name = "854×480", cmd = " --width 854 --height 480" });
			comboBoxGameSize.Items.Add(new MCGAMESIZE { size_name = "自定义" });
			comboBoxGameSize.Items.Add(new MCGAMESIZE { size_name = "1280×720", cmd = " --width 1280 --height 720" });
			comboBoxGameSize.Items.Add(new MCGAMESIZE { size_name = "1366×768", cmd = " --width 1366 --height 768" });
			comboBoxGameSize.Items.Add(new MCGAMESIZE { size_name = "1600×900", cmd = " --width 1600 --height 900" });
			comboBoxGameSize.Items.Add(new MCGAMESIZE { size_name = "1920×1080", cmd = " --width 1920 --height 1080" });

			// The screen size is read in WPF device-independent units as doubles, so a fractional
			// value prints with its decimals in both the name and the command.
			double height = SystemParameters.FullPrimaryScreenHeight;
			double width = SystemParameters.FullPrimaryScreenWidth;
			// Added last, after the fixed entries, so it never moves the custom entry at index 2.
			comboBoxGameSize.Items.Add(new MCGAMESIZE { size_name = width.ToString() + "×" + height.ToString(), cmd = " --width " + width.ToString() + " --height " + height.ToString() });
			comboBoxGameSize.DisplayMemberPath = "size_name";

		}

		/// <summary>更新游戏界面显示</summary>
		public void UpdataConfigGameSizeComboBox()
		{
			((MCGAMESIZE)comboBoxGameSize.Items[2]).size_name = textGameX.Text + "×" + textGameY.Text;
			((MCGAMESIZE)comboBoxGameSize.Items[2]).cmd = " --width " + textGameX.Text + " --height " + textGameY.Text;

			//刷新显示
			comboBoxGameSize.Items.Refresh();
			//检查当前选择后再刷新
			if (comboBoxGameSize.SelectedIndex == 2)
			{
				// When the custom entry is selected it is replaced by a new object and selected
				// again, so the closed box also shows the new text; width 1000 and height 600 give
				// "1000×600" with " --width 1000 --height 600". Removing the selected item briefly
				// sets the index to -1, which the size handler ignores.
				comboBoxGameSize.Items.RemoveAt(2);
				comboBoxGameSize.Items.Insert(2, new MCGAMESIZE { size_name = textGameX.Text + "×" + textGameY.Text, cmd = " --width " + textGameX.Text + " --height " + textGameY.Text });
				comboBoxGameSize.SelectedIndex = 2;
			}
		}

		/// <summary>
		/// ComboBoxJava数据选择改变
		/// </summary>
		private void comboBoxJava_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// The size-list check leaves the saved index alone for selections made before
			// InitConfigGameSizeComboBox has run; deselection is also ignored.
			if (e.Source != null
				&& comboBoxJava.SelectedIndex != -1
				&& comboBoxGameSize.Items.Count != 0)
			{
				AppConfig.m_config.configJavaIndex = comboBoxJava.SelectedIndex;
				AppConfig.Save();
			}
		}
		/// <summary>
		/// 文本改变事件
		/// </summary>
		private void Text_TextChanged(object sender, TextChangedEventArgs e)
		{
			try
			{
				// One handler serves several text boxes and tells them apart by control name.
				System.Windows.Controls.TextBox temp = (System.Windows.Controls.TextBox)sender;
				switch (temp.Name)
				{
					case "textGameX":
						{
							// Convert.ToInt32 throws for text such as "" or "12a", the catch below
							// absorbs it, and the saved width and the size list stay as they were.
							AppConfig.m_config.configGameSizeWidth = Convert.ToInt32(temp.Text);
							AppConfig.Save();
							UpdataConfigGameSizeComboBox();
							break;
						}
					case "textGameY":
						{
							// Same as the width case: non-numeric text leaves the saved height
							// unchanged.
							AppConfig.m_config.configGameSizeHigh = Convert.ToInt32(temp.Text);
							AppConfig.Save();
							UpdataConfigGameSizeComboBox();
							break;
						}
					case "textPlayerName":
						{
							// The player name is stored as typed, without checks.
							AppConfig.m_config.configLoginPlayerName = temp.Text;
							AppConfig.Save();
							UpdataConfigGameSizeComboBox();
							break;
						}
					default: break;
				}
			}
			catch (Exception ex)
			{

			}
		}

		/// <summary>
		/// ComboBoxGameSize数据选择改变
		/// </summary>
		private void comboBoxGameSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (e.Source != null
				&& comboBoxGameSize.SelectedIndex != -1)
			{
				// A -1 index, raised while the custom entry is being replaced, is not saved.
				AppConfig.m_config.mainGameSizeIndex = comboBoxGameSize.SelectedIndex;
				AppConfig.Save();
			}
		}

		/// <summary>
		/// 界面加载部分属性
		/// </summary>
		public void ThreadUpdataLoginUI()
		{
			// Lets code on any thread refresh the login area; the call waits until the UI thread
			// has run it.
			Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Windows.Forms.MethodInvoker)delegate
			{
				// 进入UI线程进行UI修改
				UpdataLoginUI();
			});
		}

		/// <summary>点击开启游戏的按钮</summary>
		private void btnStartGame_Click(object sender, RoutedEventArgs e)
		{
			// The start sequence runs on a task so the UI stays responsive while the game
			// launches.
			Task taskUILock = new Task(UIThread.MainUIStartGame.ThreadStartGame);
			taskUILock.Start();
		}

		/// <summary>
		/// ComboBoxGameClientMods数据选择改变
		/// </summary>
		private void comboBoxGameClientMods_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// With no client selected the mod grid is cleared instead of loading.
			if (e.Source != null
				&& comboBoxGameClientMods.SelectedIndex != -1)
			{
				MCGAMECLIENT game = null;
				//保存选择
				//如果没有设置忽略状态。打开设置，界面关闭的时候会触发一次
				if (!m_commbox_mod_select_ignore)
				{
					// The mod client's index is saved and the start-game client follows it, so the
					// game that starts is the one whose mods are shown.
					AppConfig.m_config.mainGameModsIndex = comboBoxGameClientMods.SelectedIndex;
					AppConfig.Save();
					// 与启动游戏的版本相同
					comboBoxGameClient.SelectedItem = comboBoxGameClientMods.SelectedItem;
				}
				// This handler already runs on the UI thread, so the delegate runs inline before
				// the task is created.
				Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Windows.Forms.MethodInvoker)delegate
				{
					// 进入UI线程进行UI修改
					game = (MCGAMECLIENT)comboBoxGameClientMods.SelectedItem;
				});
				//加载MOD列表
				Task taskChangeMods = new Task(UIThread.MainUIThread.ThreadLoadMods, game,
				TaskCreationOptions.PreferFairness | TaskCreationOptions.LongRunning | TaskCreationOptions.AttachedToParent);
				// The mod list loads in the background for the selected client.
				taskChangeMods.Start();
			}
			else
			{
				//未选中任何版本删除mod列表
				dataGridGameMods.ItemsSource = null;
			}
		}

		/// <summary>
		/// mod开关切换
		/// </summary>
		private void checkBoxModList_Checked(object sender, RoutedEventArgs e)
		{
			//开
			Mods.MCMOD modInfo = (Mods.MCMOD)((System.Windows.Controls.CheckBox)sender).DataContext;
			//目录准备
			MCDirectory.CheckAndCreateDirectory(modInfo.Mod_DisablePath);
			// Both folders are created first, so a move never fails for lack of a target folder.
			MCDirectory.CheckAndCreateDirectory(modInfo.Mod_EnablePath);
			//转移文件
			string tempEnableName = modInfo.Mod_EnablePath + "/" + modInfo.Mod_FileName;
			// If a file with the same name is already in the enabled folder, nothing is moved and
			// the mod simply points at that file.
			if (!File.Exists(tempEnableName))
			{
				// Paths are joined with "/"; a file named a.jar moves from the disabled folder
				// into the enabled one under the same name.
				File.Move(modInfo.Mod_DisablePath + "/" + modInfo.Mod_FileName, tempEnableName);
			}
			//修改属性
			modInfo.Mod_FullPath = tempEnableName;
		}

		/// <summary>
		/// Mod关窗口
		/// </summary>
		private void checkBoxModList_Unchecked(object sender, RoutedEventArgs e)
		{
			// Mirror of checkBoxModList_Checked moving the file the other way; unlike that
			// handler, failures here are written to the log.
			try
			{
				//关
				Mods.MCMOD modInfo = (Mods.MCMOD)((System.Windows.Controls.CheckBox)sender).DataContext;
				//目录准备
				MCDirectory.CheckAndCreateDirectory(modInfo.Mod_DisablePath);
				MCDirectory.CheckAndCreateDirectory(modInfo.Mod_EnablePath);
				//转移文件
				string tempDisableName = modInfo.Mod_DisablePath + "/" + modInfo.Mod_FileName;
				// An existing file of the same name in the disabled folder stops the move.
				if (!File.Exists(tempDisableName))
				{
					File.Move(modInfo.Mod_EnablePath + "/" + modInfo.Mod_FileName, tempDisableName);
				}
				//修改属性
				modInfo.Mod_FullPath = tempDisableName;
			}
			catch (Exception ex)
			{
				// The error is only logged; the check box stays unchecked even if the move failed.
				LogClass.WriteError(ex.ToString());
			}
		}

		/// <summary>
		/// 更新登录模式界面显示
		/// </summary>
		private void UpdataLoginUI()
		{
			// Any index other than 0 or 1 leaves the login area as it is.
			switch (comboBoxLoginMode.SelectedIndex)
			{
				case 0: //离线模式
					{
						// The offline grid takes the online grid's margin, so both occupy the same
						// spot and only visibility decides which is shown.
						gridLoginLegacy.Margin = gridLoginMojang.Margin;
						gridLoginLegacy.Visibility = Visibility.Visible;
						gridLoginMojang.Visibility = Visibility.Hidden;
						break;
					}
				case 1:  //联网正式模式
					{
						gridLoginLegacy.Visibility = Visibility.Hidden;
						gridLoginMojang.Visibility = Visibility.Visible;
						//判断是否登录过，如果登录过
						if (AppConfig.m_config.mojangAuthData != null)
						{
							// With stored auth data the e-mail box is locked, the password prompt
							// is hidden and the logout button is shown.
							btnLoginExit.Visibility = Visibility.Visible;
							textBlockPassword.Visibility = Visibility.Hidden;
							textEMail.IsEnabled = false;
						}
						else
						{
							// Without stored auth data the e-mail box is editable and the password
							// prompt is shown.
							btnLoginExit.Visibility = Visibility.Hidden;
							textBlockPassword.Visibility = Visibility.Visible;
							textEMail.IsEnabled = true;
						}
						break;
					}
			}
		}

		/// <summary>
		/// 登录模式切换
		/// </summary>
		private void comboBoxLoginMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (e.Source != null
				&& comboBoxLoginMode.SelectedIndex != -1)
			{
				// The mode is saved first, then the visible grid is switched to match it.
				AppConfig.m_config.configLoginModeIndex = comboBoxLoginMode.SelectedIndex;
				AppConfig.Save();
				UpdataLoginUI();
			}
		}

		/// <summary>
		/// 改变EMail
		/// </summary>
		private void textEMail_TextChanged(object sender, TextChangedEventArgs e)
		{
			// The e-mail is saved on every keystroke.
			AppConfig.m_config.configLoginEMail = textEMail.Text;
			AppConfig.Save();
			UpdataConfigGameSizeComboBox();
		}

		/// <summary>
		/// 检查修正邮箱输入
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void textEMail_LostFocus(object sender, System.Windows.RoutedEventArgs e)
		{
			// Text captured when Tab was pressed is written back when focus leaves, then the
			// capture is cleared, so a focus change without Tab leaves the box as it is.
			if (last_email != "")
			{
				textEMail.Text = last_email;
				last_email = "";
			}
		}

		private void textEMail_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			if (e.Key == Key.Tab)
			{
				// Only Tab records the text; other keys leave last_email unchanged.
				last_email = textEMail.Text;
			}
		}

		/// <summary>
		/// 推出登录
		/// </summary>
		private void btnLoginExit_Click(object sender, RoutedEventArgs e)
		{
			// Both stored auth fields are cleared and saved, after which UpdataLoginUI unlocks the
			// e-mail box in online mode.
			AppConfig.m_config.mojangAuthData = null;
			AppConfig.m_config.mojangAuthJson = null;
			AppConfig.Save();
			UpdataLoginUI();
		}

		/// <summary>
		/// 点击打开java下载菜单
		/// </summary>
		private void btnAddJavaPath_Click(object sender, RoutedEventArgs e)
		{
			// Opens the Java menu above the button.
			contextMenuAddJava.PlacementTarget = btnAddJavaPath;
			contextMenuAddJava.Placement = System.Windows.Controls.Primitives.PlacementMode.Top;
			contextMenuAddJava.IsOpen = true;
		}
		/// <summary>
		/// 点击后打开java下载
		/// </summary>
		private void menuAutoDownload_Click(object sender, RoutedEventArgs e)
		{
			// The download is skipped only when both the 1.7 and 1.8 folders exist under the
			// working directory; if either is missing it goes ahead.
			if (Directory.Exists(Directory.GetCurrentDirectory() + "/java/1.7")
				&& Directory.Exists(Directory.GetCurrentDirectory() + "/java/1.8"))
			{
				System.Windows.MessageBox.Show("你已经下载了java", "启动器", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				return;
			}
			RalnoRio.MinecraftBase.MCDownloadJava d = new RalnoRio.MinecraftBase.MCDownloadJava();
			d.DownloadJavaAuto();
		}

		/// <summary>
		/// 点击搜索Java后优化扫描速度
		/// </summary>
		private void menuSearchJava_Click(object sender, RoutedEventArgs e)
		{
			//后台
			Task taskSearchJava = new Task(UIThread.MainUIThread.ThreadSearchJava);
			// The search runs on a task so the UI stays responsive.
			taskSearchJava.Start();
		}

		/// <summary>
		/// 手动指定java
		/// </summary>
		private void menuSelectJava_Click(object sender, RoutedEventArgs e)
		{
			//使用原创的选择路径方法，可以比较灵活的添加游戏
			FolderBrowserDialog folderBrowserDialog;
			folderBrowserDialog = new FolderBrowserDialog();
			folderBrowserDialog.ShowNewFolderButton = false;
			folderBrowserDialog.Description = "指定java路径 bin";
			if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				//后台
				Task taskJava = new Task(UIThread.MainUIThread.ThreadSelectJava, folderBrowserDialog.SelectedPath,
						TaskCreationOptions.PreferFairness | TaskCreationOptions.LongRunning | TaskCreationOptions.AttachedToParent);
				// The chosen folder is passed as the task state to ThreadSelectJava.
				taskJava.Start();
			}
		}

		/// <summary>
		/// 跳转到Mod界面
		/// </summary>
		private void btnMCClientModsConfig_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// The button sits in a client row, so its DataContext is that row's client.
				MCGAMECLIENT game = (MCGAMECLIENT)((System.Windows.Controls.Button)sender).DataContext;
				if (game != null)
				{
					// Switches to the mod tab before the matching client is selected there.
					tabControl.SelectedIndex = 1;
					int indexCount = 0;
					// The client is matched by jar path, and the counted position is valid as a
					// combo index because the combo box is bound to the same array. Setting it
					// raises the mod handler, which saves the index and loads the mods; no match
					// leaves the selection unchanged.
					foreach (var item in comboBoxGameClientMods.ItemsSource)
					{
						if (((MCGAMECLIENT)item).MinecraftJarPath == game.MinecraftJarPath)
						{
							comboBoxGameClientMods.SelectedIndex = indexCount;

							break;
						}
						indexCount++;
					}
				}
			}
			catch (Exception ex)
			{

			}
		}

		/// <summary>查看游戏文件信息</summary>
		private void btnMCClientMore_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				MCGAMECLIENT game = (MCGAMECLIENT)((System.Windows.Controls.Button)sender).DataContext;
				if (game != null
					&& game.MinecraftJarPath != null)
				{
					// Starting a path through the shell opens it in its default handler.
					System.Diagnostics.Process.Start(game.MinecraftJarPath);
				}
			}
			catch (Exception ex)
			{

			}
		}

		/// <summary>消除tab子窗口响应</summary>
		private void tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// The notice appears each time tab 2 is chosen; the selection itself is not changed.
			if (tabControl.SelectedIndex == 2)
			{
				System.Windows.MessageBox.Show("暂未开放");
			}
		}

		/// <summary>添加Mod</summary>
		private void btnAddMod_Click(object sender, RoutedEventArgs e)
		{
			//获得当前
			MCGAMECLIENT game = (MCGAMECLIENT)comboBoxGameClientMods.SelectedItem;
			// The add-mod menu entries are enabled only when a mod client is selected.
			if (game != null)
			{
				menuAddModLocal.IsEnabled = true;
				menuAddModFiles.IsEnabled = true;
				if (game.RalnoRioId == "")
				{
					menuAddModNet.IsEnabled = true;
				}
				else
				{
					menuAddModNet.IsEnabled = true;
				}
			}
			else
			{
				menuAddModLocal.IsEnabled = false;
				menuAddModFiles.IsEnabled = false;
				menuAddModNet.IsEnabled = false;
			}
			//菜单
			contextMenuAddMod.PlacementTarget = btnAddMod;
			// The menu opens below the button.
			contextMenuAddMod.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
			contextMenuAddMod.IsOpen = true;
		}

		/// <summary>添加mod文件</summary>
		private void AddModFile(MCGAMECLIENT _game, String[] _files)
		{
			// With no client there is nowhere to copy to, so nothing happens.
			if (_game == null)
			{
				return;
			}
			// The client's mod folder is created if missing before copying.
			MCDirectory.CheckAndCreateDirectory(_game.MinecraftModPath);
			foreach (var file in _files)
			{
				// Paths that are not existing files, such as dropped folders, are skipped.
				if (File.Exists(file))
				{
					string filename = System.IO.Path.GetFileName(file);
					// Copied under the same file name, replacing any mod already there with that
					// name.
					File.Copy(file, _game.MinecraftModPath + "/" + filename, true);
				}
			}
			//刷新mod列表
			UpdataUIModList();
		}

		/// <summary>添加本地Mod</summary>
		private void menuAddModLocal_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				String[] files;
				// ShowFileSelect reports whether files were chosen; cancelling skips the copy.
				if (MCFile.ShowFileSelect("选择复制到Mod库的文件", "Mod文件(*.jar;*.zip;*.litemod)|*.jar;*.zip;*.litemod", out files))
				{
					MCGAMECLIENT game = (MCGAMECLIENT)comboBoxGameClientMods.SelectedItem;
					// Copies into the currently selected mod client, then the mod count is updated
					// for it.
					AddModFile(game, files);
					//更新mod数量
					RalnoRio.MCClient.EditClientInfo.UpdataClientModCount(game);
				}
			}
			catch (Exception ex)
			{
				// Copy errors are shown to the user rather than propagated.
				MainMessageBox("添加失败" + ex.Message);
			}
		}

		/// <summary>添加网络Mod</summary>
		private void menuAddModNet_Click(object sender, RoutedEventArgs e)
		{
			MCGAMECLIENT game = (MCGAMECLIENT)comboBoxGameClientMods.SelectedItem;
			try
			{
				// Without a client the property access throws; the catch absorbs it and the
				// download window is still opened below.
				if (game.RalnoRioId == "")
				{
					// A game without a RalnoRioId is treated as an old mod library and
					// triggers the one-time notice. The download window opens in every case.
					String hashcode = MCHash.HashCRC32.GetCRC32Str(game.MinecraftJarPath).ToString();
					// The ini file lives in the application data folder.
					IniHelper file = new IniHelper(App.AppDataPath + "/" + "config.ini");
					// The key is the CRC32 of the jar path and defaults to "TRUE", and it is set
					// to "FALSE" before the notice, so each client path sees the notice once.
					if (file.ReadValue("ADDMOD", hashcode, "TRUE") == "TRUE")
					{
						file.WriteValue("ADDMOD", hashcode, "FALSE");
						System.Windows.MessageBox.Show("发现一个老版本的Mod库，" + "\r\n" + "后续建议不要操作老的版本，操作前先测试可以玩", "启动器", MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.No);
					}
				}
			}
			catch (Exception ex)
			{
			}
			//打开Mod搜索下载
			RalnoRio.Win.WinDownloadModWeb.Load(game);
		}

		/// <summary>Mod文件列表</summary>
		private void menuAddModFiles_Click(object sender, RoutedEventArgs e)
		{
			// Opens the mod file list for the selected mod client, which may be null.
			RalnoRio.Win.DownloadMods.Load((MCGAMECLIENT)comboBoxGameClientMods.SelectedItem);
		}

		/// <summary>见鬼的滤镜</summary>
		private void tabMain_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// SelectionChanged is a routed event that bubbles from nested tab controls, combo
			// boxes and grids, so only events raised by tabMain itself are handled here.
			if (e.Source is System.Windows.Controls.TabControl)//如果是多个TabControl控件发出的事件
				if ((e.Source as System.Windows.Controls.TabControl).Name == "tabMain")//取得TabControl的名称
				{
					// Switching tabs closes the config panel; the lines below also restore the
					// live browser for the newly chosen tab.
					checkBoxConfigOpen.IsChecked = false;
					if (tabMain.SelectedIndex == 0)
					{
						imageIndex.Source = null;
						webIndexHost.Visibility = Visibility.Visible;
					}
					//Napavigate贴图删除
					if (tabMain.SelectedIndex == 2)
					{
						imageResource.Source = null;
						webResourceHost.Visibility = Visibility.Visible;
						// After a 500 ms pause the resource browser gets focus, through the UI
						// thread because it is a control.
						Thread tempThread = new Thread(() =>
						{
							System.Threading.Thread.Sleep(500);
							Dispatcher.Invoke(new Action(() =>
							{
								WebBrowserResFocus();
							}));
						});
						tempThread.Start();
					}
				}
		}

		/// <summary>控件初始化成焦控制台输入状态</summary>
		private void WebBrowserResFocus()
		{
			try
			{
				// Before a page has loaded, Document or its Body can be null; the catch absorbs
				// that.
				webResource.Focus();
				webResource.Document.Body.Focus();
			}
			catch (Exception ex)
			{
			}
		}

		/// <summary>资源加载工具</summary>
		private void Label_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			//Index页跳转
			if (tabMain.SelectedIndex == 2)
			{
				// Reloads the resource page only while its tab is the active one.
				webResource.Navigate(MainWebBrowserRes.maincode_url);
			}
		}

		/// <summary>控制台输入工具</summary>
		private void webResource_BeforeNavigate(object sender, ExtendedWebBrowser.WebBrowserExtendedNavigatingEventArgs e)
		{
			// DownloadWeb decides from the URL whether the link is handled as a download; a true
			// result cancels navigation in the browser.
			e.Cancel = RalnoRio.MinecraftBase.MCDownloadWeb.DownloadWeb(e.Url.ToString());
		}

		/// <summary>资源下载工具</summary>
		private void webResource_BeforeNewWindow(object sender, ExtendedWebBrowser.WebBrowserExtendedNavigatingEventArgs e)
		{
			// about:blank windows are not handled and are left to the browser.
			if (e.Url != "about:blank")
			{
				e.Cancel = RalnoRio.MinecraftBase.MCDownloadWeb.DownloadWeb(e.Url.ToString());

				// The format key is read from the URL even when DownloadWeb has already cancelled,
				// so a VIDEO or RESPACK link still opens its dialog.
				String format = MCHttpRequest.GetUrlKey(e.Url.ToString(), "$elfdownload");

				if (format == "VIDEO")
				{
					e.Cancel = true;
					RalnoRio.Win.WinDialogIEBrowser.Load(RalnoRio.Win.WinDialogIEBrowser.DialogMode.Video, e.Url.ToString());
				}
				else if (format == "RESPACK")
				{
					e.Cancel = true;
					RalnoRio.Win.WinDialogIEBrowser.Load(RalnoRio.Win.WinDialogIEBrowser.DialogMode.ResPack, e.Url.ToString());
				}
				else if (!e.Cancel)
				{
					// Any other link that DownloadWeb did not take opens in the default browser
					// only when it is http or https; the new window is cancelled either way.
					if (IsWebUrl(e.Url.ToString()))
					{
						System.Diagnostics.Process.Start(e.Url.ToString());
					}
					e.Cancel = true;
				}
			}
		}

		/// <summary>
		/// Focus returns to the resource page each time a document finishes loading.
		/// </summary>
		private void webResource_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
		{
			WebBrowserResFocus();
		}

		private void webIndex_BeforeNavigate(object sender, WebBrowserExtendedNavigatingEventArgs e)
		{
		}

		/// <summary>官方页面单击菜单负责转到内嵌网页</summary>
		private void webIndex_BeforeNewWindow(object sender, WebBrowserExtendedNavigatingEventArgs e)
		{
			// The index page never downloads; it handles only the VIDEO key, and every new window,
			// about:blank included, is cancelled by the line after this block.
			if (e.Url != "about:blank")
			{
				//判断是否为视频服务器网页
				if (MCHttpRequest.GetUrlKey(e.Url.ToString(), "$elfdownload")
					== "VIDEO")
				{
					e.Cancel = true;
					RalnoRio.Win.WinDialogIEBrowser.Load(RalnoRio.Win.WinDialogIEBrowser.DialogMode.Video, e.Url.ToString());
				}
				else if (IsWebUrl(e.Url.ToString()))
				{
					System.Diagnostics.Process.Start(e.Url.ToString());
				}
			}
			e.Cancel = true;
		}

		/// <summary>判断是否为http或https网址</summary>
		private static bool IsWebUrl(string _url)
		{
			Uri uri;
			// Only absolute http and https URLs pass; a relative path fails TryCreate, and schemes
			// such as file or ftp are rejected.
			return Uri.TryCreate(_url, UriKind.Absolute, out uri)
				&& (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
		}

		private void webIndex_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
		{
		}

		/// <summary>皮肤页面打开新窗口</summary>
		private void webSkin_BeforeNewWindow(object sender, WebBrowserExtendedNavigatingEventArgs e)
		{
			// OpenUrl's result alone decides whether the skin page's new window is cancelled.
			e.Cancel = RalnoRio.MainUtil.MainWebBrowserSkin.OpenUrl(e.Url.ToString());
		}

		/// <summary>窗口移动加载菜单</summary>
		private void winMain_LocationChanged(object sender, EventArgs e)
		{
			// Keeps the run-game window at a fixed offset from this window; a window at (100, 50)
			// moves it to (370, 250).
			RalnoRio.Win.WinRunGame.MoveWindow(Left + 270, Top + 200);
		}

		/// <summary>窗口卸载</summary>
		private void winMain_Unloaded(object sender, RoutedEventArgs e)
		{
		}

		private void winMain_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
		}

		private void menuOpenScreenshotsDir_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				MCGAMECLIENT game = (MCGAMECLIENT)dataGridGameClient.SelectedItem;
				if (game != null
					&& game.MinecraftRunPath != null)
				{
					// The screenshots folder sits under the client's run path and is created when
					// missing, so it always exists before it is opened.
					string path = game.MinecraftRunPath + "/screenshots";
					if (Directory.Exists(path) == true)
					{
						System.Diagnostics.Process.Start(path);
					}
					else
					{
						Directory.CreateDirectory(path);
						System.Diagnostics.Process.Start(path);
					}
				}
			}
			catch (Exception ex)
			{
			}
		}

		private void menuOpenDir_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				MCGAMECLIENT game = (MCGAMECLIENT)dataGridGameClient.SelectedItem;
				if (game != null
					&& game.MinecraftJarPath != null)
				{
					// Opens the client's jar path through the shell.
					System.Diagnostics.Process.Start(game.MinecraftJarPath);
				}
			}
			catch (Exception ex)
			{
			}
		}

		/// <summary>打开Mod文件夹</summary>
		private void menuOpenModsDir_Click(object sender, RoutedEventArgs e)
		{
			if (dataGridGameClient.SelectedIndex != -1)
			{
				try
				{
					MCGAMECLIENT game = (MCGAMECLIENT)dataGridGameClient.SelectedItem;
					if (game != null
						&& game.MinecraftModPath != null)
					{
						string path = game.MinecraftModPath;
						// The mod folder is created when missing so the shell has a folder to
						// open.
						if (!Directory.Exists(path))
						{
							Directory.CreateDirectory(path);
						}
						System.Diagnostics.Process.Start(path);
					}
				}
				catch (Exception ex)
				{
				}
			}
		}

		/// <summary>打开资源包文件夹</summary>
		private void menuOpenResPackDir_Click(object sender, RoutedEventArgs e)
		{
			if (dataGridGameClient.SelectedIndex != -1)
			{
				try
				{
					MCGAMECLIENT game = (MCGAMECLIENT)dataGridGameClient.SelectedItem;
					if (game != null
						&& game.MinecraftRunPath != null)
					{
						// The resourcepacks folder under the run path is created when missing and
						// opened in Explorer.
						string path = game.MinecraftRunPath + "/resourcepacks";
						if (!Directory.Exists(path))
						{
							Directory.CreateDirectory(path);
						}
						System.Diagnostics.Process.Start("explorer.exe", path);
					}
				}
				catch (Exception ex)
				{
				}
			}
		}

		/// <summary>
		/// 下载客户端
		/// </summary>
		private void menuDownloadClient_Click(object sender, RoutedEventArgs e)
		{
			// Opens the client download window.
			RalnoRio.Win.WinDownloadClientWeb.Load();
		}

		/// <summary>
		/// 删除单个客户端
		/// </summary>
		private void menuDelClient_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				MCGAMECLIENT game = (MCGAMECLIENT)dataGridGameClient.SelectedItem;
				if (game != null
					&& game.MinecraftJarPath != null)
				{
					String path = game.MinecraftJarPath;
					// The default answer is No; the list is rebound afterwards whatever the
					// answer.
					if (System.Windows.MessageBox.Show("是否删除版本：" + game.MinecraftName + "\r\n在目录：" + path, " 启动器", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
					{
						//删除项目
						SearchGame.DeleteMinecraftAtList(path);
						//删除文件
						Directory.Delete(path, true);
					}
					// If the recursive delete throws, the entry has already been removed from the
					// list, and the catch shows the error message.
					UpdataClientList();
				}
			}
			catch (Exception ex)
			{
				MainMessageBox("错误信息" + ex.Message);
			}
		}

		/// <summary>删除Mod文件</summary>
		private void menuDelMod_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// The selected mod row supplies the file path.
				Mods.MCMOD mod = (Mods.MCMOD)dataGridGameMods.SelectedItem;
				if (mod != null
					&& mod.Mod_FullPath != null)
				{
					string path = mod.Mod_FullPath;
					// The file is deleted only if it exists, and the list reloads only after a
					// deletion.
					if (File.Exists(path))
					{
						File.Delete(path);
						UpdataUIModList();
					}
				}
			}
			catch (Exception ex)
			{
				MainMessageBox("删除失败" + ex.Message);
			}
		}

		/// <summary>在资源管理器中定位Mod文件</summary>
		private void menuSelectMod_Click(object sender, RoutedEventArgs e)
		{
			if (dataGridGameMods.SelectedIndex != -1)
			{
				try
				{
					Mods.MCMOD mod = (Mods.MCMOD)dataGridGameMods.SelectedItem;
					if (mod != null
						&& mod.Mod_FullPath != null)
					{
						string path = mod.Mod_FullPath;
						// The /select switch makes Explorer open the folder with the mod file
						// highlighted.
						System.Diagnostics.Process.Start("explorer.exe", "/select," + path);
					}
				}
				catch (Exception ex)
				{
				}
			}
		}

		/// <summary>主界面提示框</summary>
		private void MainMessageBox(string _str)
		{
			// Shared message box used by the handlers for errors and notices.
			System.Windows.MessageBox.Show(_str, "启动器", MessageBoxButton.OK, MessageBoxImage.Asterisk);
		}

		private void btnCloseGameConfig_Click(object sender, RoutedEventArgs e)
		{
			// Unchecking raises checkBoxConfigOpen_Unchecked, which brings back the live browser
			// for the current tab.
			checkBoxConfigOpen.IsChecked = false;
		}

		/// <summary>游戏内存最大值的修改</summary>
		private void comboBoxGameMem_LostFocus(object sender, RoutedEventArgs e)
		{
			// Only values typed or chosen as plain digits are stored; other text is ignored.
			int mem;
			// Only whole-number text is stored: "4096" is saved, while "4G" leaves the saved value
			// and the box text unchanged.
			if (int.TryParse(comboBoxGameMem.Text, out mem))
			{
				AppConfig.m_config.configMemory = mem;
				AppConfig.Save();
			}
		}

		/// <summary>
		/// 窗口状态修改
		/// </summary>
		private void winMain_StateChanged(object sender, EventArgs e)
		{
			// The run-game window follows this window's Hidden and Visible states when it exists;
			// Collapsed is not mirrored.
			if (Visibility == Visibility.Hidden
				&& RalnoRio.Win.WinRunGame.thisFrm != null)
			{
				RalnoRio.Win.WinRunGame.thisFrm.Visibility = System.Windows.Visibility.Hidden;
			}
			if (Visibility == System.Windows.Visibility.Visible
				&& RalnoRio.Win.WinRunGame.thisFrm != null)
			{
				RalnoRio.Win.WinRunGame.thisFrm.Visibility = System.Windows.Visibility.Visible;
			}
		}

		private void textBlockSoftVersion_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// The update window opens only when the update download list has entries.
			if (Updata.ELFUpdata.download_array.Count != 0)
			{
				RalnoRio.Win.WinUpdata.Load();
			}
		}

		private void imageNewSoftVersion_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if (Updata.ELFUpdata.download_array.Count != 0)
			{
				RalnoRio.Win.WinUpdata.Load();
			}
		}

		/// <summary>配置游戏名字</summary>
		private void btnEditName_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// The row button's DataContext is the client whose name is edited.
				MCGAMECLIENT game = (MCGAMECLIENT)((System.Windows.Controls.Button)sender).DataContext;
				RalnoRio.Win.WinEditClientName.Load(game);
			}
			catch (Exception ex)
			{

			}
		}

		private void winMain_Activated(object sender, EventArgs e)
		{
		}

		private void winMain_Deactivated(object sender, EventArgs e)
		{
		}

		/// <summary>双击游戏列表启动游戏</summary>
		private void dataGridGameClient_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			// Walks up the visual tree from the clicked element and stops at the grid itself, so
			// only double-clicks inside a row start the game; the type must be exactly
			// ListViewItem.
			DependencyObject source = (DependencyObject)e.OriginalSource;
			while (source != null && source != dataGridGameClient)
			{
				if (source.GetType() == typeof(System.Windows.Controls.ListViewItem))
				{
					// Honours the start button's enabled state, so a double-click cannot start the
					// game while the button is disabled.
					if (btnStartGame.IsEnabled)
					{
						Task taskStartGame = new Task(UIThread.MainUIStartGame.ThreadStartGame);
						taskStartGame.Start();
					}
					return;
				}
				source = VisualTreeHelper.GetParent(source);
			}
		}

		/// <summary>选择玩家头像</summary>
		private void imagePlayer_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// Opens the head-image picker.
			RalnoRio.Win.WinSelectUserImage.Load();
		}

		/// <summary>打开帮助</summary>
		private void textBlockSoftHelp_MouseDown(object sender, MouseButtonEventArgs e)
		{
			System.Diagnostics.Process.Start("http://www.launcher-home.example/help");
		}

		private void TabItem_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
		{
			// Marking the event handled stops it from routing further while the client tab is
			// selected.
			if (tabItemClient.IsSelected)
				e.Handled = true;
		}

		private void tabItemClient_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
		{
		}

		private void tabItemIndex_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
		{
		}

		private void tabItemSkin_MouseDown(object sender, MouseButtonEventArgs e)
		{
		}

		private void Label_MouseDown(object sender, MouseButtonEventArgs e)
		{
		}

		/// <summary>点击页面关闭配置界面</summary>
		private void imageIndex_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// Clicking the screenshot closes the config panel, which restores the live browser.
			if (checkBoxConfigOpen.IsChecked.Value)
			{
				checkBoxConfigOpen.IsChecked = false;
			}
		}

		private void dataGridGameClient_GotFocus(object sender, RoutedEventArgs e)
		{
			// Focus moving into the client list also closes the config panel.
			if (checkBoxConfigOpen.IsChecked.Value)
			{
				checkBoxConfigOpen.IsChecked = false;
			}
		}

		private void dataGridGameMods_GotFocus(object sender, RoutedEventArgs e)
		{
			// Focus moving into the mod list closes the config panel as well.
			if (checkBoxConfigOpen.IsChecked.Value)
			{
				checkBoxConfigOpen.IsChecked = false;
			}
		}

		/// <summary>从图标跳转到Mod界面</summary>
		private void imageModMore_MouseDown(object sender, MouseButtonEventArgs e)
		{
			try
			{
				// Same lookup as btnMCClientModsConfig_Click, started from the row's image instead
				// of its button.
				MCGAMECLIENT game = (MCGAMECLIENT)((System.Windows.Controls.Image)sender).DataContext;
				if (game != null)
				{
					tabControl.SelectedIndex = 1;
					int indexCount = 0;
					foreach (var item in comboBoxGameClientMods.ItemsSource)
					{
						if (((MCGAMECLIENT)item).MinecraftJarPath == game.MinecraftJarPath)
						{
							comboBoxGameClientMods.SelectedIndex = indexCount;
							break;
						}
						indexCount++;
					}
				}
			}
			catch (Exception ex)
			{
			}
		}

		/// <summary>资源包管理</summary>
		private void imageResPackMore_MouseDown(object sender, MouseButtonEventArgs e)
		{
			try
			{
				// Opens the resource-pack window for the clicked row's client.
				MCGAMECLIENT game = (MCGAMECLIENT)((System.Windows.Controls.Image)sender).DataContext;
				if (game != null)
				{
					RalnoRio.Win.WinResPack.Load(game);
				}
			}
			catch (Exception ex)
			{
			}
		}

		/// <summary>资源包管理</summary>
		private void btnResPackMore_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Button form of the resource-pack entry, with the same behaviour.
				MCGAMECLIENT game = (MCGAMECLIENT)((System.Windows.Controls.Button)sender).DataContext;
				if (game != null)
				{
					RalnoRio.Win.WinResPack.Load(game);
				}
			}
			catch (Exception ex)
			{
			}
		}

		/// <summary>存档管理</summary>
		private void btnWorldMore_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Opens the world list for the clicked row's client.
				MCGAMECLIENT game = (MCGAMECLIENT)((System.Windows.Controls.Button)sender).DataContext;
				if (game != null)
				{
					RalnoRio.Win.WinGameWorldList.Load(game);
				}
			}
			catch (Exception ex)
			{
			}
		}

		/// <summary>存档管理</summary>
		private void imageWorldMore_MouseDown(object sender, MouseButtonEventArgs e)
		{
			try
			{
				// Image form of the world-list entry, with the same behaviour.
				MCGAMECLIENT game = (MCGAMECLIENT)((System.Windows.Controls.Image)sender).DataContext;
				if (game != null)
				{
					RalnoRio.Win.WinGameWorldList.Load(game);
				}
			}
			catch (Exception ex)
			{
			}
		}

		/// <summary>停止当前下载</summary>
		private void imageDownloadStop_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// Stops only the download in progress.
			UIThread.MainUIDownload.StopThisDownload();
		}

		private void dataGridGameClient_Drop(object sender, System.Windows.DragEventArgs e)
		{
		}

		private void dataGridGameMods_Drop(object sender, System.Windows.DragEventArgs e)
		{
			// GetData returns null when the drop carries no files, and then nothing happens.
			String[] droparray = (String[])e.Data.GetData(System.Windows.DataFormats.FileDrop);
			if (droparray == null)
			{
				return;
			}

			// With no mod client selected, AddModFile returns without copying.
			MCGAMECLIENT game = (MCGAMECLIENT)comboBoxGameClientMods.SelectedItem;
			try
			{
				AddModFile(game, droparray);
			}
			catch (Exception ex)
			{
				MainMessageBox("添加失败" + ex.Message);
			}
		}

		/// <summary>封包下载列表</summary>
		private void tabDownloadCenter_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
		{
			// Handled while the download tab is selected, as TabItem_MouseEnter does for the
			// client tab.
			if (tabDownloadCenter.IsSelected)
				e.Handled = true;
		}

		/// <summary>浏览页刷新</summary>
		private void labelTabIndex_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// Reloads the index page on any mouse button, whichever tab is active.
			webIndex.Navigate(MainWebBrowserIndex.maincode_url);
		}

		private void labelTabIndex_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			//Index页跳转
			if (tabMain.SelectedIndex == 0)
			{
				// The left-button version reloads only while the index tab is active.
				webIndex.Navigate(MainWebBrowserIndex.maincode_url);
			}
		}

		private void dataGridGameMods_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
		}

		/// <summary>mod刷新</summary>
		private void menuModFlash_Click(object sender, RoutedEventArgs e)
		{
			// Reloads the mod list for the selected mod client on a background task.
			UpdataUIModList();
		}

		/// <summary>Mod  Forge 安装</summary>
		private void menuShadowSetup_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				MCGAMECLIENT game = (MCGAMECLIENT)dataGridGameClient.SelectedItem;
				if (game != null)
				{
					// Each setup result maps to its own message; on success the completion notice
					// is shown only once.
					RalnoRio.MinecraftBase.MCShadowSetup.ShadowSetupResult ssr = RalnoRio.MinecraftBase.MCShadowSetup.Setup(game);
					if (ssr == RalnoRio.MinecraftBase.MCShadowSetup.ShadowSetupResult.VersionNull)
					{
						MainMessageBox("无法找到" + game.MinecraftName + "可用的Mod安装包");
					}
					else if (ssr == RalnoRio.MinecraftBase.MCShadowSetup.ShadowSetupResult.ForgeError)
					{
						MainMessageBox(game.MinecraftName + "不是Forge游戏客户端");
					}
					else if (ssr == RalnoRio.MinecraftBase.MCShadowSetup.ShadowSetupResult.VersionError)
					{
						MainMessageBox("无法安装Forge客户端，可能与Mod服务器网络问题");
					}
					else if (ssr == RalnoRio.MinecraftBase.MCShadowSetup.ShadowSetupResult.OK)
					{
						IniHelper file = new IniHelper(App.AppDataPath + "/" + "config.ini");
						// The ini key defaults to "TRUE" and is set to "FALSE" before the notice,
						// so later successful setups return here silently.
						if (file.ReadValue("ShowModInstallOver", "CLOSE", "TRUE") == "FALSE")
						{
							return;
						}
						file.WriteValue("ShowModInstallOver", "CLOSE", "FALSE");
						MainMessageBox("恭喜你安装{}完成,自动选择对应" + "\r\n" + "Forge安装客户端，请等待135秒让RalnoRio完成封装也可能更久" + "\r\n" + "大约自动下载210MB封包，下载时长看网速");
						System.Diagnostics.Process.Start("http://www.launcher-home.example/archives/26");
					}
				}
			}
			catch (Exception ex)
			{
			}
		}

		private void winMain_SourceInitialized(object sender, EventArgs e)
		{
			// The HwndSource exists only once the Win32 window has been created, which is why the
			// hook is added in SourceInitialized.
			HwndSource HWndSource = PresentationSource.FromVisual(this) as HwndSource;
			if (HWndSource != null)
			{
				#region 窗口最大化问题
				//在关联的 Win32 窗口中增加全新的消息循环处理方法。在 C# 实现中，这是关联标准的 .NET 框架内的 Win32 窗口的 WndProc 方法
				HWndSource.AddHook(WndProc);
				#endregion
			}
		}

		/// <summary>
		/// 处理Windows消息的方法
		/// </summary>
		private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			switch (msg)
			{
				// Message 0x0801 brings the window back through ShowThisWindow.
				case 0x0801:
				{
					ShowThisWindow();
					break;
				}
				default:
				break;
			}
			// handled is left false and zero is returned, so every message, including 0x0801,
			// still reaches default processing.
			return IntPtr.Zero;
		}

		/// <summary>mod扩展按钮</summary>
		private void btnModInfo_Click(object sender, RoutedEventArgs e)
		{

			try
			{
				Mods.MCMOD mod = (Mods.MCMOD)((System.Windows.Controls.Button)sender).DataContext;
				if (mod != null
					&& mod.Mod_NumId != "")
				{
					String url = "http://www.launcher-home.example/output/outmod.php?id=" + mod.Mod_NumId;
					RalnoRio.Win.WinDialogIEBrowser.Load(RalnoRio.Win.WinDialogIEBrowser.DialogMode.Mod, url, (MCGAMECLIENT)comboBoxGameClientMods.SelectedItem);
				}
			}
			catch (Exception ex)
			{
			}
		}

		/// <summary>打开官方网站</summary>
		private void textBlockSoftName_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// Opens the site in the default browser.
			System.Diagnostics.Process.Start("http://www.launcher-home.example");
		}
	}
}
