namespace RalnoRio {
    namespace MCWebBrowser {
        internal class WebBrowserUrl {

            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public WebBrowserUrl() {
            }
        }
    }
}
