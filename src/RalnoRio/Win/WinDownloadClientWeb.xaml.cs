/*
 * Modal window that shows a fixed client download page in a hosted extended web browser, with only
 * one instance at a time through the static thisFrm. On load it attaches the CallFromJScript
 * bridge, navigates, and after a one-second background wait shows the host and focuses the page.
 * Navigations whose gameID query value is "6" are offered to the client downloader and cancelled
 * when it takes them. Popups the downloader does not take go to the system for http or https
 * addresses and are always cancelled in the browser. Pages from one fixed host resize the window
 * to fit their content.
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
using System.Diagnostics;

namespace RalnoRio.Win
{
    /// <summary>
    /// WinDownloadClientWeb.xaml 的交互逻辑
    /// </summary>
    public partial class WinDownloadClientWeb : MetroWindow
    {

        public static WinDownloadClientWeb thisFrm = null;

        public WinDownloadClientWeb()
        {
            // Set before InitializeComponent, so the static is already assigned while the XAML
            // loads.
            thisFrm = this;

            InitializeComponent();
        }

        ~WinDownloadClientWeb()
        {
        }

        public static void Load()
        {
            if (thisFrm == null)
            {
                WinDownloadClientWeb _window = new WinDownloadClientWeb();

                _window.Owner = MainWindow.thisFrm;
                _window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // ShowDialog blocks the caller until the window closes.
                _window.ShowDialog();
            }
        }

        private void WinDownloadClientWeb_Loaded(object sender, RoutedEventArgs e)
        {
            // The bridge becomes the page's window.external, so page script can call PageLoaded to
            // mark clients Complete.
            webBrowser.ObjectForScripting = new CallFromJScript();

            webBrowser.Navigate("http://www.mcbbs.net/plugin.php?id=mcm_launcher:download&p=1");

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
        /// Waits one second on a background thread, then hands the UI work back to the dispatcher
        /// thread that owns the controls.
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
                // Focus may fail if the document is not ready; the exception is ignored.
                webBrowser.Document.Body.Focus();
            }
            catch (Exception)
            {

            }
        }

        private void WinDownloadClientWeb_Unloaded(object sender, RoutedEventArgs e)
        {
            // Clearing the static lets a later Load open the window again.
            thisFrm = null;
        }

        private void webBrowser_BeforeNavigate(object sender, WebBrowserExtendedNavigatingEventArgs e)
        {

            // && short-circuits, so only URLs with gameID=6 reach DownloadWebClient; for example
            // "…?gameID=6" is offered and cancelled when accepted, while "…?gameID=7" navigates
            // normally.
            e.Cancel = MCHttpRequest.GetUrlKey(e.Url.ToString(), "gameID") == "6" && MCDownloadWeb.DownloadWebClient(e.Url.ToString());

        }
        private void webBrowser_BeforeNewWindow(object sender, WebBrowserExtendedNavigatingEventArgs e)
        {

            // The host is disabled while DownloadWebClient runs and re-enabled afterwards.
            hostWeb.IsEnabled = false;
            e.Cancel = MCHttpRequest.GetUrlKey(e.Url.ToString(), "gameID") == "6" && MCDownloadWeb.DownloadWebClient(e.Url.ToString());
            hostWeb.IsEnabled = true;
            // A popup the downloader did not take is never opened in the browser; only absolute
            // http or https addresses are passed on to the system.
            if (e.Cancel == false)
            {
                if (e.Url != "about:blank" && IsWebUrl(e.Url.ToString()))
                {
                    Process.Start(e.Url.ToString());
                }
                e.Cancel = true;
            }
        }
        private void WinDownloadClientWeb_Closed(object sender, EventArgs e)
        {
            webBrowser.Dispose();
        }

        private static bool IsWebUrl(string url)
        {
            Uri uri;
            return Uri.TryCreate(url, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        private void webBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            //自动适应IE大小
            try
            {
                // Resizing only happens for pages from this fixed host; the window height becomes
                // the body's bottom edge plus 30, and a missing document or body is ignored by the
                // catch.
                if (webBrowser.Document.Url.Host == "203.0.113.10")
                {
                    this.Height = webBrowser.Document.Body.OffsetRectangle.Bottom + 30;

                    webBrowser.Document.Body.Focus();

                }
            }
            catch (Exception)
            {

            }


        }

        private void winDownloadClientWeb_Activated(object sender, EventArgs e)
        {

        }
    }
}
