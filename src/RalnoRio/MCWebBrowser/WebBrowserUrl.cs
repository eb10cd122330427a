/*
 * Has no members, so it gives callers no behaviour.
 */
namespace RalnoRio {
    namespace MCWebBrowser {
        internal class WebBrowserUrl {
        }
    }
}
