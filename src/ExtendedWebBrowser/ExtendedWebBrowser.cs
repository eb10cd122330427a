using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ExtendedWebBrowser
{
    /// <summary>
    /// A WebBrowser that reports every navigation and every new-window request with its URL, and
    /// lets handlers cancel them through e.Cancel. Both events come from the browser's own
    /// DWebBrowserEvents2 connection point (BeforeNavigate2 and NewWindow3), because the
    /// inherited NewWindow event does not carry the URL.
    /// </summary>
    public class ExtendedWebBrowser : WebBrowser
    {
        private AxHost.ConnectionPointCookie _cookie;

        /// <summary>Raised before the browser or one of its frames navigates.</summary>
        public event EventHandler<WebBrowserExtendedNavigatingEventArgs> BeforeNavigate;

        /// <summary>Raised before a page opens a new window. Url is the page to be opened.</summary>
        public event EventHandler<WebBrowserExtendedNavigatingEventArgs> BeforeNewWindow;

        protected override void CreateSink()
        {
            base.CreateSink();
            _cookie = new AxHost.ConnectionPointCookie(ActiveXInstance, new EventSink(this), typeof(DWebBrowserEvents2));
        }

        protected override void DetachSink()
        {
            if (_cookie != null)
            {
                _cookie.Disconnect();
                _cookie = null;
            }
            base.DetachSink();
        }

        /// <summary>Raises the event and returns whether a handler cancelled it.</summary>
        private bool Raise(EventHandler<WebBrowserExtendedNavigatingEventArgs> handler, object url, object frame)
        {
            // COM passes missing values as null; Convert.ToString turns them into empty strings.
            WebBrowserExtendedNavigatingEventArgs e = new WebBrowserExtendedNavigatingEventArgs(Convert.ToString(url), Convert.ToString(frame));
            if (handler != null)
            {
                handler(this, e);
            }
            return e.Cancel;
        }

        /// <summary>Receives the browser's events and forwards the two handled here.</summary>
        [ClassInterface(ClassInterfaceType.None)]
        private class EventSink : StandardOleMarshalObject, DWebBrowserEvents2
        {
            private readonly ExtendedWebBrowser _browser;

            public EventSink(ExtendedWebBrowser browser)
            {
                _browser = browser;
            }

            public void BeforeNavigate2(object pDisp, ref object url, ref object flags, ref object targetFrameName, ref object postData, ref object headers, ref bool cancel)
            {
                if (_browser.Raise(_browser.BeforeNavigate, url, targetFrameName))
                {
                    cancel = true;
                }
            }

            public void NewWindow3(ref object ppDisp, ref bool cancel, uint dwFlags, string bstrUrlContext, string bstrUrl)
            {
                // A new window has no target frame.
                if (_browser.Raise(_browser.BeforeNewWindow, bstrUrl, string.Empty))
                {
                    cancel = true;
                }
            }
        }

        /// <summary>The two members of the browser's DWebBrowserEvents2 dispinterface used here.</summary>
        [ComImport, Guid("34A715A0-6587-11D0-924A-0020AFC7AC4D"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
        public interface DWebBrowserEvents2
        {
            [DispId(250)]
            void BeforeNavigate2(
                [In, MarshalAs(UnmanagedType.IDispatch)] object pDisp,
                [In] ref object url,
                [In] ref object flags,
                [In] ref object targetFrameName,
                [In] ref object postData,
                [In] ref object headers,
                [In, Out] ref bool cancel);

            [DispId(273)]
            void NewWindow3(
                [In, Out, MarshalAs(UnmanagedType.IDispatch)] ref object ppDisp,
                [In, Out] ref bool cancel,
                [In] uint dwFlags,
                [In, MarshalAs(UnmanagedType.BStr)] string bstrUrlContext,
                [In, MarshalAs(UnmanagedType.BStr)] string bstrUrl);
        }
    }
}
