/*
 * Shows a modal embedded-browser dialog for one game client, opening a page whose query string is
 * built from that client, and lets MCDownloadWeb.DownloadWeb decide on each navigation whether the
 * browser should load the link. The static thisFrm holds the open instance so Load does nothing
 * while one is showing, and Unloaded clears it. On load the browser host stays hidden until a
 * background thread waits one second and then, through the Dispatcher, shows it and focuses the
 * page body. New-window requests are never allowed to open a browser window; links DownloadWeb
 * does not take may go to the system's default handler instead. When a page from the site's host
 * finishes loading, the window height follows the page body.
 */
using RalnoRio.MinecraftBase;
using System;
using System.Windows;

namespace RalnoRio.Win
{
    public partial class WinDownloadModWeb
    {
        public static WinDownloadModWeb thisFrm;
        private Base.MCGAMECLIENT m_client;
        public WinDownloadModWeb(Base.MCGAMECLIENT _client)
        {
            m_client = _client;
            thisFrm = this;
            InitializeComponent();
        }
        ~WinDownloadModWeb()
        {

        }
        /// <summary>
        /// Returns without showing anything if an instance is already registered in thisFrm;
        /// otherwise it blocks in ShowDialog until the dialog closes.
        /// </summary>
        public static void Load(Base.MCGAMECLIENT _client)
        {
            if (thisFrm == null)
            {
                WinDownloadModWeb frm = new WinDownloadModWeb(_client);
                frm.Owner = Base.MainWindow.thisFrm;
                frm.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                frm.ShowDialog();
            }
        }
        private void WinDownloadModWeb_Loaded(object sender, RoutedEventArgs e)
        {
            // Script on the loaded page can call into a CallFromJScriptMod instance through
            // window.external.
            webBrowser.ObjectForScripting = new CallFromJScriptMod();
            string downloadSetUrl = "http://mc.miririx.cn/?p=5242"
                + Base.MCDownloadMod.GetUrlParameter(m_client);
            webBrowser.ScriptErrorsSuppressed = true;
            webBrowser.Navigate(downloadSetUrl);
            SleepLoadIE();
        }
        private void SleepLoadIE()//延时加载ie取其效果
        {
            // The one-second wait runs off the UI thread so the window stays responsive, and
            // IsBackground lets the process exit while it sleeps.
            System.Threading.Thread thread = new System.Threading.Thread(ActionDelay);
            thread.IsBackground = true;
            thread.Start();
        }
        void ActionDelay()
        {
            System.Threading.Thread.Sleep(1000);
            this.Dispatcher.Invoke(new Action(ActionDelayUI), null);
        }
        void ActionDelayUI()
        {
            hostWeb.Visibility = Visibility.Visible;
            try
            {
                // Focus can fail if the document or body is not ready yet, and that failure is
                // ignored.
                webBrowser.Document.Body.Focus();
            }
            catch (Exception)
            {
            }
        }
        private void WinDownloadModWeb_Unloaded(object sender, RoutedEventArgs e)
        {
            thisFrm = null;
        }
        private void webBrowser_BeforeNavigate(object sender, ExtendedWebBrowser.WebBrowserExtendedNavigatingEventArgs e)
        {
            // A true result from DownloadWeb cancels the navigation, so the browser does not load
            // that URL.
            e.Cancel = MCDownloadWeb.DownloadWeb(e.Url.ToString(), m_client);
        }
        private void webBrowser_BeforeNewWindow(object sender, ExtendedWebBrowser.WebBrowserExtendedNavigatingEventArgs e)
        {
            hostWeb.IsEnabled = false;
            e.Cancel = MCDownloadWeb.DownloadWeb(e.Url.ToString(), m_client);
            hostWeb.IsEnabled = true;
            if (!e.Cancel)
            {
                // Only absolute http or https URLs, other than one excluded page, are handed to
                // the system's default handler.
                if (e.Url != "http://mc.miririx.cn/?p=4760" && IsWebUrl(e.Url))
                {
                    System.Diagnostics.Process.Start(e.Url);
                }
                // Every request not cancelled by DownloadWeb is cancelled here, whether or not an
                // external process was started.
                e.Cancel = true;
            }
        }
        private static bool IsWebUrl(string url)
        {
            Uri uri;
            return Uri.TryCreate(url, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }
        private void WinDownloadModWeb_Closed(object sender, EventArgs e)
        {
            webBrowser.Dispose();
        }

        private void webBrowser_DocumentCompleted(object sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e)
        {
            try
            {
                if (webBrowser.Document.Url.Host == "mc.miririx.cn")
                {
                    // The height becomes the body's bottom edge plus 30; for example, a body
                    // ending at 600 gives a height of 630.
                    Height = webBrowser.Document.Body.OffsetRectangle.Bottom + 30;
                    webBrowser.Document.Body.Focus();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
