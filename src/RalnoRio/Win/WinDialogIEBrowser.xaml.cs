/*
 * Modal download dialog that hosts an extended WinForms web browser in one of four modes, each
 * with its own title. The static thisFrm allows only one dialog at a time: Load does nothing while
 * it is set, the constructor sets it and Unloaded clears it. On load, Mod mode attaches a script
 * bridge, then the browser navigates and a background thread waits one second before showing the
 * host and focusing the page. Every navigation and new-window request is offered to MCDownloadWeb,
 * and the request is cancelled when that call returns true.
 */
using MahApps.Metro.Controls;
using System;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Forms;
using System.Windows.Media.Animation;
using Base;
using ExtendedWebBrowser;
using RalnoRio.MinecraftBase;
using System.Threading;

namespace RalnoRio.Win
{
    /// <summary>
    /// WinDialogIEBrowser.xaml 的交互逻辑
    /// </summary>
    public partial class WinDialogIEBrowser : MetroWindow
    {
        public enum DialogMode
        {
            Nomal,
            Video,
            ResPack,
            Mod,
        }
        /// <summary>
        /// Non-null while a dialog exists; both Load overloads check it to prevent a second dialog.
        /// </summary>
        public static WinDialogIEBrowser thisFrm = null;
        private string m_url = "";
        public DialogMode m_mode;
        /// <summary>
        /// Only the three-argument constructor sets this; after the two-argument one it stays null
        /// and is still passed on in Mod mode.
        /// </summary>
        private MCGAMECLIENT m_game = null;// 对话框浏览器模组下载时候需要

        public static void Load(DialogMode _mode, string _url, MCGAMECLIENT _game)
        {
            if (thisFrm == null)
            {
                WinDialogIEBrowser _window = new WinDialogIEBrowser(_mode, _url, _game);

                _window.Owner = MainWindow.thisFrm;
                _window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // ShowDialog blocks the caller until the dialog closes.
                _window.ShowDialog();
            }
        }

        public WinDialogIEBrowser(DialogMode _mode, string _url, MCGAMECLIENT _game)
        {

            InitializeComponent();

            this.m_mode = _mode;
            this.m_url = _url;
            // Set here, not in Load, so any direct construction also blocks further Load calls
            // until Unloaded runs.
            thisFrm = this;
            this.m_game = _game;

            ChangeTitle(_mode);

        }
        public static void Load(DialogMode _mode, string _url)
        {
            if (thisFrm == null)
            {
                WinDialogIEBrowser _window = new WinDialogIEBrowser(_mode, _url);

                _window.Owner = MainWindow.thisFrm;
                _window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                _window.ShowDialog();
            }
        }

        public WinDialogIEBrowser(DialogMode _mode, string _url)
        {
            InitializeComponent();

            this.m_mode = _mode;
            this.m_url = _url;
            thisFrm = this;

            ChangeTitle(_mode);

        }

        ~WinDialogIEBrowser()
        {
        }

        /// <summary>
        /// A mode with no matching branch keeps the title from the XAML.
        /// </summary>
        private void ChangeTitle(DialogMode _mode)
        {
            if (_mode == DialogMode.Nomal)
            {
                this.Title = "下载器";
            }
            else if (_mode == DialogMode.ResPack)
            {
                this.Title = "资源包下载器";
            }
            else if (_mode == DialogMode.Video)
            {
                this.Title = "视频下载器";
            }
            else if (_mode == DialogMode.Mod)
            {
                this.Title = "模组下载器";
            }
        }

        private void winDialogIEBrowser_Loaded(object sender, RoutedEventArgs e)
        {
            // 如果是模组就添加个后台JS和前台通信
            if (m_mode == DialogMode.Mod)
            {
                // The bridge becomes the page's window.external, so page script can call
                // PageLoaded to mark mods Complete.
                webBrowser.ObjectForScripting = new CallFromJScriptModDialog();
            }

            webBrowser.Navigate(m_url);
            webBrowser.ScriptErrorsSuppressed = true;
            SleepLoadIE();
        }

        private void SleepLoadIE()
        {
            Thread thread = new Thread(SleepLoadIEThread);
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Runs on a background thread, so UI changes are sent back through Dispatcher.Invoke; the
        /// one-second wait gives the page time to start loading before the host appears.
        /// </summary>
        private void SleepLoadIEThread()
        {
            System.Threading.Thread.Sleep(1000);

            this.Dispatcher.Invoke(new Action(SleepLoadIEUISet));

        }
        private void SleepLoadIEUISet()
        {
            hostWeb.Visibility = System.Windows.Visibility.Visible;
            try
            {
                // Document or Body may not exist yet; any exception from focusing is ignored.
                webBrowser.Document.Body.Focus();
            }
            catch (Exception)
            {

            }
        }

        private void winDialogIEBrowser_Unloaded(object sender, RoutedEventArgs e)
        {
            // Clearing the static lets the next Load open a new dialog.
            thisFrm = null;
        }
        private void webBrowser_BeforeNavigate(object sender, WebBrowserExtendedNavigatingEventArgs e)
        {
            if (m_mode == DialogMode.Mod)
            {

                // True means the URL was taken by the mod downloader for m_game, so the browser
                // does not navigate there.
                e.Cancel = MCDownloadWeb.DownloadWebModFromDialog(e.Url.ToString(),m_game);

            }
            else
            {
                e.Cancel = MCDownloadWeb.DownloadWeb(e.Url.ToString());
            }

        }
        private void webBrowser_BeforeNewWindow(object sender, WebBrowserExtendedNavigatingEventArgs e)
        {
            if (m_mode == DialogMode.Mod)
            {

                // In Mod mode a popup is never opened in the browser: a URL the downloader rejects
                // is passed to the system only when it is an absolute http or https address, and
                // the request is cancelled either way.
                e.Cancel = MCDownloadWeb.DownloadWebModFromDialog(e.Url.ToString(), m_game);

                if(e.Cancel == false)
                {
                     if (e.Url != "about:blank" && IsWebUrl(e.Url.ToString()))
                    {
                        System.Diagnostics.Process.Start(e.Url.ToString());
                    }
                    e.Cancel = true;
                }

            }
            else
            {
                // Outside Mod mode a popup that DownloadWeb does not take is allowed to open
                // normally.
                e.Cancel = MCDownloadWeb.DownloadWeb(e.Url.ToString());
            }
        }
        private void winDialogIEBrowser_Closed(object sender, EventArgs e)
        {
            // Disposes the hosted WinForms browser once the window has closed.
            webBrowser.Dispose();
        }

        /// <summary>
        /// True only for absolute URIs with an http or https scheme; relative or malformed strings
        /// give false.
        /// </summary>
        private static bool IsWebUrl(string url)
        {
            Uri uri;
            return Uri.TryCreate(url, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        private void webBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            
            try
            {
                // Refocuses the body after each load; a missing document or body is ignored.
                webBrowser.Document.Body.Focus();
            }
            catch (Exception)
            {
                
            }

        }
    }
}
