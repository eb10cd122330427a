/*
 * Handles startup of the WPF application. App_Startup reads the first command-line argument and
 * may finish a pending update by copying files and restarting, schedule removal of the update
 * cache, or record setup-pack version details, and then runs AppInit. AppInit performs the
 * single-instance check, hooks the global exception handlers, resolves AppDataPath, prepares the
 * log files, loads configuration and starts the counter thread. Other code reads the results
 * through the public static fields StartFrom, SetupPackVersion, SetupPackVersionType, AppDataPath
 * and FirstDrive. InitAppPath sets AppDataPath before logging and configuration are initialized.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Updata;

namespace Base
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App
    {
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);
        [DllImport("user32.dll")]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
        [DllImport("user32.dll", SetLastError = true)]
        private static extern void SwitchToThisWindow(IntPtr hWnd, bool fAltTab);
        [DllImport("user32.dll", SetLastError = true)]
        private static extern void ShowWindow(IntPtr hWnd, uint nCmdShow);

        /// <summary>
        /// Records how the launcher was started: Nomal for an ordinary launch, and SetupPack when
        /// the arguments are "SetupPack" followed by exactly two more values.
        /// </summary>
        public enum StartFromType
        {
            Nomal,
            SetupPack
        }

        [DllImport("user32.dll")]
        private static extern int SendMessage(IntPtr hwnd, int wMsg, int wParam, int lParam);

        public static StartFromType StartFrom = StartFromType.Nomal;

        /// <summary>
        /// SetupPackVersion and SetupPackVersionType are assigned only in the SetupPack branch of
        /// App_Startup and stay null for any other launch.
        /// </summary>
        public static string SetupPackVersion;
        public static string SetupPackVersionType;

        /// <summary>
        /// 启动器绝对目录
        /// </summary>
        public static string AppDataPath = "";

        /// <summary>
        /// 搜索游戏时路径须包含的文字(SpeedFindPath 的 m_path)；为空则不过滤，所有盘和所选目录都能搜到
        /// </summary>
        public static string FirstDrive = "";

        /// <summary>
        /// The argument checks are separate ifs, not else-ifs. Both update-finishing branches end
        /// the process with Environment.Exit, so they never reach AppInit. The cache branch starts
        /// a background task and lets startup continue.
        /// </summary>
        private void App_Startup(object sender, StartupEventArgs e)
        {
            // StartFrom is reset first, so any launch that does not match the SetupPack pattern
            // leaves it at Nomal.
            StartFrom = StartFromType.Nomal;
            if (e.Args.Length > 0)
            {
                if (e.Args[0] == "EndUpdate")
                {
                    // Waits 250 ms, then copies the current folder's contents to the parent. The
                    // optional second argument is passed on to ReStartProcessAndExit and becomes
                    // an empty string when it is absent.
                    System.Threading.Thread.Sleep(250);
                    ELFUpdata.NowDIRCopyToParent();
                    ELFUpdata.ReStartProcessAndExit(e.Args.Length >= 2 ? e.Args[1] : "");
                    System.Threading.Thread.Sleep(200);
                    // Exits explicitly after the restart call, so this process never goes on to
                    // normal initialization.
                    Environment.Exit(0);
                }
                if (e.Args[0] == "C7E8E8B10DFFD305F77BBDC7B64A577")
                {
                    // The task is started and not awaited, so the 3 second wait in
                    // ThreadDeleteUpdataCache does not delay startup.
                    Task task = new Task(ThreadDeleteUpdataCache);
                    task.Start();
                }
                if (e.Args[0] == "EndUpdataMCBatchNotes")
                {
                    System.Threading.Thread.Sleep(250);
                    string path = e.Args.Length >= 2 ? e.Args[1] : "";
                    // Unlike EndUpdate, the copy here returns a directory, and that directory is
                    // given to the restart together with the optional path argument.
                    string newDir = ELFUpdata.MCBNNowDIRCopyToParent();
                    ELFUpdata.ReStartProcessAndExit(path, newDir);
                    System.Threading.Thread.Sleep(200);
                    Environment.Exit(0);
                }
                // Needs exactly three arguments. For example, "SetupPack A B" sets version "A" and
                // type "B", while a launch with two or four arguments leaves StartFrom at Nomal.
                if (e.Args[0] == "SetupPack" && e.Args.Length == 3)
                {
                    StartFrom = StartFromType.SetupPack;
                    SetupPackVersion = e.Args[1];
                    SetupPackVersionType = e.Args[2];
                }
            }
            AppInit();
        }

        /// <summary>
        /// Counts running processes with the same product name. The current process is included, so
        /// more than one means another instance exists. If the other instance's window is found, it
        /// gets message 2049 and this process exits. Otherwise the first listed process other than
        /// this one is killed and startup continues. Errors are only logged.
        /// </summary>
        void CheckSingleInstance()
        {
            Process[] processes = System.Diagnostics.Process.GetProcessesByName(System.Windows.Forms.Application.ProductName);
            if (processes.Length > 1)
            {
                try
                {
                    // A null class name matches a window of any class, so the lookup depends only
                    // on the title "RalnoRio".
                    IntPtr hWnd = FindWindow(null, "RalnoRio");

                    if (hWnd != IntPtr.Zero)
                    {
                        SendMessage(hWnd, 2049, 0, 0);
                         Environment.Exit(0);
                    }
                    else
                    {
                        Array.Find(processes, p => p.Id != Process.GetCurrentProcess().Id).Kill();
                    }
                }
                catch (Exception ex)
                {
                    LogClass.WriteError(ex.ToString());
                }
            }
        }
        private void ThreadDeleteUpdataCache()
        {
            System.Threading.Thread.Sleep(3000); //3秒后删除更新缓存
            ELFUpdata.DeleteUpdataCache();
        }

        /// <summary>
        /// The empty catch keeps an exception from the instance check or from handler registration
        /// from stopping the remaining initialization. CheckSingleInstance may still end the
        /// process through Environment.Exit before anything below runs.
        /// </summary>
        public void AppInit()
        {
            try
            {
                CheckSingleInstance();
                // Handlers are registered only after the instance check, so failures in
                // CheckSingleInstance are not reported through them.
                AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
                DispatcherUnhandledException += Current_DispatcherUnhandledException;
            }
            catch (Exception)
            {
            }
            InitAppPath();
            InitLog();
            AppConfig.Init();
            LogClass.Write("LauncherInit!");
            EasyCounter.SetKey("YOUR_COUNTER_KEY");
            EasyCounter.ThreadCounterStart();
        }
        /// <summary>
        /// Each log file gets blank lines appended at startup, which separates this run's entries
        /// from earlier runs.
        /// </summary>
        void InitLog()
        {
            LogClass.SetFileName("Log.log");
            LogClass.SetErrorFileName("Error.log");
            LogClass.Write("\n\n");
            LogClass.WriteError("\n\n");
        }

        /// <summary>
        /// A .ralnorio folder in the current directory takes priority. Otherwise the one under
        /// the roaming AppData folder is used and created if needed. The AppData path ends with a
        /// backslash and the local path does not.
        /// </summary>
        void InitAppPath()
        {
            string appPath = System.IO.Directory.GetCurrentDirectory() + @"\.ralnorio";
            string appDef = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\.ralnorio\";
            if (!System.IO.Directory.Exists(appPath))
            {
                if (!System.IO.Directory.Exists(appDef))
                {
                    System.IO.Directory.CreateDirectory(appDef);
                }
                AppDataPath = appDef;
            }
            else
            {
                if (appPath.ToLower() == @"C:\".ToLower())
                {
                    AppDataPath = appDef;
                }
                else
                {
                    AppDataPath = appPath;
                }
            }
        }

        /// <summary>
        /// Logs the message and stack trace, then shows them. No Handled flag is set here, because
        /// UnhandledExceptionEventArgs does not have one.
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            LogClass.WriteError(((Exception)e.ExceptionObject).Message + "\r\n" + ((Exception)e.ExceptionObject).StackTrace);
            MessageBox.Show(((Exception)e.ExceptionObject).Message + "\r\n" + ((Exception)e.ExceptionObject).StackTrace, "启动程序相关错误");
        }
        private void Current_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            LogClass.WriteError(e.Exception.Message + "\r\n" + e.Exception.StackTrace);
            // Setting Handled marks the exception as dealt with, so the dispatcher keeps running
            // and the launcher continues after the message box closes.
            MessageBox.Show(e.Exception.Message + "\r\n" + e.Exception.StackTrace, "额 启动器出现一些问题", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            e.Handled = true;
        }
    }
}
