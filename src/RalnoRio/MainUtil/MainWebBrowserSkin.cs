/*
 * Handles launcher URLs whose "open" query key concerns the skin tool. download_elfskin always
 * queues an ElfSkin download. open_url starts RalnoRioSkin.exe from the current directory if the
 * file is there, and otherwise queues the same download. OpenUrl returns true when it handled the
 * URL and false for any other or missing key.
 */
namespace RalnoRio {
    namespace MainUtil {
        internal class MainWebBrowserSkin {
            /// <summary>
            /// Static initialisers run once, so this path is fixed at the current directory as it
            /// was when the class was first used.
            /// </summary>
            public static string mElfSkinExe = (System.IO.Directory.GetCurrentDirectory() + "\\RalnoRioSkin.exe");

            public static string mElfSkinExeCache = (System.IO.Directory.GetCurrentDirectory() + "\\.ralnorio\\resources\\RalnoRioSkin.exe");

            public static bool OpenUrl(string _url) {
                switch (global::Base.MCHttpRequest.GetUrlKey(_url, "open")) {
                    case "download_elfskin":
                        UIThread.MAIN_DOWNLOAD_ITEM down_item = new UIThread.MAIN_DOWNLOAD_ITEM();
                        down_item.type = UIThread.DownloadType.ElfSkin;
                        down_item.url = _url;
                        down_item.showName = "RalnoRio皮肤站";
                        UIThread.MainUIDownload.AddDownloadItem(down_item);
                        return true;
                    case "open_url":
                        if (System.IO.File.Exists(mElfSkinExe)) {
                            // Starts the exe with no arguments; _url is not passed on to it.
                            System.Diagnostics.Process.Start(mElfSkinExe);
                        }
                        else {
                            UIThread.MAIN_DOWNLOAD_ITEM down_item2 = new UIThread.MAIN_DOWNLOAD_ITEM();
                            down_item2.type = UIThread.DownloadType.ElfSkin;
                            down_item2.url = _url;
                            down_item2.showName = "RalnoRio皮肤站";
                            UIThread.MainUIDownload.AddDownloadItem(down_item2);
                        }

                        return true;
                }

                return false;
            }
        }
    }
}
