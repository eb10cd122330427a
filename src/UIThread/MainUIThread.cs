/*
 * Runs slow jobs on a background thread and wraps them in UI updates: scanning for Java and game
 * clients, loading a client's mods, and playing the setup-pack start animation. Every method works
 * through the shared static frmMain, so MainUIThreadInit must be called before any of them. Each
 * job follows the same order: a synchronous Dispatcher.Invoke shows a progress indicator, the work
 * runs on the calling thread, and a second Invoke refreshes the window's lists and hides the
 * indicator.
 */
using Base;
using RalnoRio.Win;
using Mods;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace UIThread
{
    class MainUIThread
    {
        /// <summary>
        /// Shared by every method here and is null until MainUIThreadInit sets it.
        /// </summary>
        public static MainWindow frmMain;

        public static void MainUIThreadInit(MainWindow _frmMain)
        {
            frmMain = _frmMain;
        }

        public static void RunOnUIThread(System.Action action)
        {
            // Dispatcher.Invoke is synchronous, so the caller waits until the action has finished
            // on the UI thread.
            frmMain.Dispatcher.Invoke(action, new object[0]);
        }
        
        //在主界面线程中扫描Java
        public static void ThreadSearchJava()
        {
            //显示配置进度条
            frmMain.Dispatcher.Invoke(DispatcherPriority.Normal, new MethodInvoker(delegate()
            {
                frmMain.progressFindJava.Visibility = Visibility.Visible;
            }));

            // The search runs on the calling thread between the two Invokes, so the progress bar
            // stays visible for the whole search.
            SearchJava.SearchJavaPath();

            //更新信息并隐藏进度条
            frmMain.Dispatcher.Invoke(DispatcherPriority.Normal, new MethodInvoker(delegate()
            {
                frmMain.UpdataJavaList();
                //隐藏配置进度条
                frmMain.progressFindJava.Visibility = Visibility.Hidden;
            }));
        }

        public static void ThreadSelectJava(object _path)
        {
            // The parameter is typed object so the method can be started as a parameterized
            // thread; anything other than a string or null throws here.
            string path = (string)_path;

            //显示配置进度条
            frmMain.Dispatcher.Invoke(DispatcherPriority.Normal, new MethodInvoker(delegate()
            {
                frmMain.progressFindJava.Visibility = Visibility.Visible;
            }));

            SearchJava.SearchJavaPathFromPath(path);

            //更新信息并隐藏进度条
            frmMain.Dispatcher.Invoke(DispatcherPriority.Normal, new MethodInvoker(delegate()
            {
                frmMain.UpdataJavaList();
                //隐藏配置进度条
                frmMain.progressFindJava.Visibility = Visibility.Hidden;
            }));
        }

        //在主界面线程中加载游戏mod.并显示加载进度条
        public static void ThreadLoadModsUIStart()
        {
            //显示配置进度条
            frmMain.Dispatcher.Invoke(DispatcherPriority.Normal, new MethodInvoker(delegate()
            {
                frmMain.comboBoxGameClientMods.IsEnabled = false;
                frmMain.dataGridGameMods.Visibility = Visibility.Hidden;
                frmMain.progressLoadMods.Visibility = Visibility.Visible;
            }));
        }

        public static void ThreadLoadModsUIEnd(Mods.MCMOD[] _mod, MCMOD[] _new_mod)
        {
            //更新信息并隐藏进度条
            frmMain.Dispatcher.Invoke(DispatcherPriority.Normal, new MethodInvoker(delegate()
            {
                frmMain.UpdataModList(_mod);

                frmMain.comboBoxGameClientMods.IsEnabled = true;
                // This uses _mod.Length, so the mod array passed in must not be null.
                frmMain.textBlockClientModsCount.Text = "共" + _mod.Length.ToString() + "个Mod";
                frmMain.progressLoadMods.Visibility = Visibility.Hidden;

                frmMain.dataGridGameMods.Visibility = Visibility.Visible;

                // The grid selects the new mod only when exactly one was found; with two or more
                // new mods, nothing is selected.
                if (_new_mod != null && _new_mod.Length == 1)
                {
                    frmMain.dataGridGameMods.SelectedItem = _new_mod[0];
                }
            }));
        }

        public static void ThreadLoadMods(object item)
        {
            //通知UI线程.可以显示加载进度条了
            ThreadLoadModsUIStart();

            // The thread argument must be an MCGAMECLIENT, or the cast throws before any mods are
            // read.
            MCMods _mods = new MCMods((MCGAMECLIENT)item);
            MCMOD[] _new_mod;

            // Returns every mod of the client and, through the out parameter, the ones treated as
            // new, which decides the grid selection at the end.
            MCMOD[] _mod = _mods.GetAllMods(out _new_mod);
            ThreadLoadModsUIEnd(_mod, _new_mod);
        }

        public static void ShowFromSetupAnimation()
        {
            //从安装整合包进入的,先做出动画,不要马上显示窗口
            if (App.StartFrom == App.StartFromType.SetupPack)
            {
                //取消第一页,免得影响动画
                frmMain.Dispatcher.Invoke(DispatcherPriority.Normal, new MethodInvoker(delegate()
                {
                    frmMain.gridFirst.Visibility = Visibility.Visible;
                    ((Storyboard)MainWindow.thisFrm.FindResource("AnimStart1_1")).Begin();
                }));

                // The method sleeps between dispatches, so it has to run off the UI thread; on the
                // UI thread the storyboards could not render during the pauses.
                Thread.Sleep(800);

                // Four passes of 1600 ms each, plus the 800 ms pauses before and after, make the
                // sequence about 8 seconds long.
                for (int i = 0; i < 4; i++)
                {
                    // show is assigned in the first Invoke and started in the second; because
                    // Invoke blocks, it is always set before Begin is called.
                    Storyboard show = null;
                    frmMain.Dispatcher.Invoke(DispatcherPriority.Normal, new MethodInvoker(delegate()
                    {
                        frmMain.gridFirst.Visibility = Visibility.Visible;
                        show = (Storyboard)MainWindow.thisFrm.FindResource("AnimShowWindow");
                    }));

                    frmMain.Dispatcher.Invoke(DispatcherPriority.Normal, new MethodInvoker(delegate()
                    {
                        show.Begin();
                    }));
                    Thread.Sleep(1600);
                }
                //取消第一页,免得影响动画
                frmMain.Dispatcher.Invoke(DispatcherPriority.Normal, new MethodInvoker(delegate()
                {
                    ((Storyboard)MainWindow.thisFrm.FindResource("AnimStart1")).Begin();
                }));
                // The window's first page is shown again only after AnimStart1 has had 800 ms to run.
                Thread.Sleep(800);
                //显示第一页
                frmMain.Dispatcher.Invoke(DispatcherPriority.Normal, new MethodInvoker(delegate()
                {
                    frmMain.gridFirst.Visibility = Visibility.Visible;
                }));
            }
        }

        //在主界面线程中扫描游戏
        public static void ThreadSearchGame(object _from)
        {
            //显示配置进度条
            frmMain.Dispatcher.Invoke(DispatcherPriority.Normal, new MethodInvoker(delegate()
            {
                // The add-local-game button stays disabled until the refreshed list is in place,
                // so it cannot be pressed again during the scan.
                frmMain.progressFindGame.Visibility = Visibility.Visible;
                frmMain.btnAddLocalGame.IsEnabled = false;
            }));

            // The download panel is shown as an indeterminate bar without a close button, so the
            // user cannot dismiss it during the scan.
            MainUIDownload.Show(true);
            MainUIDownload.ShowCloseButton(false);
            MainUIDownload.SetIsIndeterminate(true);
            MainUIDownload.SetMessage("正在扫描你的电脑,查找Minecraft...");

            SearchGame sSearchGame = new SearchGame();

            int iCount = 0;
            sSearchGame.SearchAllClient(out iCount);

            MainUIDownload.SetMessage("扫描结束,这次共找到" + iCount.ToString() + "个Minecraft。");

            // Keeps the result message on screen for 2 seconds before the panel is hidden.
            Thread.Sleep(2000);
            MainUIDownload.Show(false);

            //更新信息并隐藏进度条
            frmMain.Dispatcher.Invoke(DispatcherPriority.Normal, new MethodInvoker(delegate()
            {
                frmMain.UpdataClientList();

                //隐藏配置进度条
                frmMain.progressFindGame.Visibility = Visibility.Hidden;
                frmMain.btnAddLocalGame.IsEnabled = true;

                if (iCount == 0)
                {
                    // _from must be a boxed int, and only the value 1 shows a popup; any other
                    // value, such as 0, refreshes the list silently.
                    if ((int)_from == 1)
                    {
                        //弹出窗口提示
                        PopMessage.Load("没有找到任何Minecraft，这说明你电脑里没有安装整合包以外的Minecraft", 8);
                    }
                }
                else
                {
                    if ((int)_from == 1)
                    {
                        //弹出窗口提示
                        PopMessage.Load("这次共找到了" + iCount.ToString() + "个Minecraft，这些Minecraft将自动被添加到游戏列表中。", 8);
                    }
                }
            }));
        }
    }
}
