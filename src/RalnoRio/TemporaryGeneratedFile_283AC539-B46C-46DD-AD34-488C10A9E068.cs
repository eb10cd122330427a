#pragma warning disable 1591

namespace RalnoRio {
    namespace MinecraftBase {
        internal class MCShadowSetup {
            public static readonly System.Collections.Generic.Dictionary<string, string> idMods;

            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public static MCShadowSetup.ShadowSetupResult Setup(global::Base.MCGAMECLIENT _game) {
                // Versions are looked up as the trimmed string, so "1.8.9" does not match the
                // "1.8" key and gives VersionError.
                string mc_version = RalnoRio.MCClient.FindClientInfo.GetGameVersion(_game);
                if (string.IsNullOrEmpty(mc_version)) {
                    return MCShadowSetup.ShadowSetupResult.VersionNull;
                }

                // Forge is checked before the version lookup, so a non-Forge client on a supported
                // version reports ForgeError rather than VersionError.
                if ((_game.MinecraftForge == false)) {
                    return MCShadowSetup.ShadowSetupResult.ForgeError;
                }

                if (idMods.ContainsKey(mc_version)) {
                    // The mod download is queued first, then the shader pack. Both are only queued
                    // here; this method does not wait for either to finish.
                    global::Base.MCDownloadMod.AddCenterWithModIdNum(_game, idMods[mc_version]);
                    AddShadowPackCenter(_game);
                }
                else {
                    return MCShadowSetup.ShadowSetupResult.VersionError;
                }

                return MCShadowSetup.ShadowSetupResult.OK;
            }

            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public static UIThread.MAIN_DOWNLOAD_ITEM AddShadowPackCenter(global::Base.MCGAMECLIENT _game) {
                UIThread.MAIN_DOWNLOAD_ITEM down_item = new UIThread.MAIN_DOWNLOAD_ITEM() {
                    type = UIThread.DownloadType.ShadowPack,
                    game = _game,
                    showName = "OptiFine光照",
                    url = "https://downloads.example/cdn/resource/Shaders/LC_1.8.9.zip",
                    cachePath = (System.IO.Directory.GetCurrentDirectory() + ((@"\.minecraft\shaderpacks\" + System.IO.Path.GetFileName("https://downloads.example/cdn/resource/Shaders/LC_1.8.9.zip"))))
                };
                UIThread.MainUIDownload.AddDownloadItem(down_item);
                return down_item;
            }

            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            static MCShadowSetup() {
                // This maps a game version string, as returned by GetGameVersion, to the mod id
                // passed to the download center.
                idMods = new System.Collections.Generic.Dictionary<string, string>() {
                        {
                            "1.8",
                            "optifine"},
                        {
                            "1.7.10",
                            "optifine"},
                        {
                            "1.7.2",
                            "optifinehdu"},
                        {
                            "1.6.4",
                            "optifinehdu"},
                        {
                            "1.5.2",
                            "optifinehdu"},
                        {
                            "1.4.7",
                            "optifinehdu"}};
            }

            public enum ShadowSetupResult {

                OK = 0,

                VersionNull = 1,

                VersionError = 2,

                ForgeError = 3,
            }
        }
    }

    namespace MCWebBrowser {
        internal class WebBrowserUrl {

            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public WebBrowserUrl() {
            }
        }
    }

    namespace MCWebBrowser {
        internal class WebScreenshot {

            [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "PrintWindow")]
            private static extern bool PrintWindow(System.IntPtr hwnd, System.IntPtr hdcBlt, uint nFlags);

            /*
	BrowserSnapShot
*/
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public static System.Windows.Media.ImageSource BrowserSnapShot(System.Windows.Forms.WebBrowser targetBrowser) {
                int width = targetBrowser.Width;
                int height = targetBrowser.Height;
                // A 16-bit RGB555 bitmap halves the memory used, but colours are reduced to 5 bits
                // per channel and there is no alpha.
                using System.Drawing.Bitmap win_fm_bmp = new System.Drawing.Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format16bppRgb555);
                System.IntPtr hwnd = targetBrowser.Handle;
                using System.Drawing.Graphics win_fm_graphics = System.Drawing.Graphics.FromImage(win_fm_bmp);
                System.IntPtr dc1 = win_fm_graphics.GetHdc();
                // PrintWindow asks the browser window to paint into the bitmap's DC. The DC has to
                // be released before the bitmap is used again.
                bool success = PrintWindow(hwnd, dc1, 0u);
                win_fm_graphics.ReleaseHdc(dc1);
                win_fm_graphics.Flush();
                if (success) {
                    System.Windows.Media.ImageSourceConverter conv = new System.Windows.Media.ImageSourceConverter();
                    System.IO.MemoryStream m_stream = new System.IO.MemoryStream();
                    // The bitmap is encoded as PNG so that ImageSourceConverter can decode it from
                    // the stream into a WPF ImageSource.
                    win_fm_bmp.Save(m_stream, System.Drawing.Imaging.ImageFormat.Png);
                    m_stream.Seek(0, System.IO.SeekOrigin.Begin);
                    return ((System.Windows.Media.ImageSource)(conv.ConvertFrom(m_stream)));
                }

                // If capture fails the result is null, so callers have to check for it.
                return null;
            }

            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public WebScreenshot() {
            }
        }
    }

    namespace MCClient {
        internal class ClientRunCounter {
            private static System.Collections.Generic.Dictionary<string, int> m_dic = new System.Collections.Generic.Dictionary<string, int>();

            private static string m_config = (global::Base.App.AppDataPath + "\\client-run-counter.json");

            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public static void AddCount(global::Base.MCGAMECLIENT _game) {
                // Counts are keyed by the SHA-1 of the jar path string (in the system default
                // encoding), not of the jar's contents. Moving or renaming a client therefore
                // starts its count again at zero.
                string hash = MCHash.MCHashSHA1.HashSHA1(System.Text.Encoding.Default.GetBytes(_game.MinecraftJarFile));
                if (m_dic.ContainsKey(hash)) {
                    int count = m_dic[hash];
                    count = (count + 1);
                    m_dic[hash] = count;
                }
                else {
                    m_dic.Add(hash, 1);
                }

                // The whole dictionary is rewritten on every launch. The client list is then
                // re-sorted on the UI thread, since the sort order depends on these counts.
                Save();
                UIThread.MainUIThread.RunOnUIThread(new System.Action(() => UIThread.MainUIThread.frmMain.UpdataClientListFromSort()));
            }

            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public static void Save() {
                try {
                    // Write errors are logged and swallowed, so the count held in memory can run
                    // ahead of the file.
                    string json = Newtonsoft.Json.JsonConvert.SerializeObject(m_dic);
                    System.IO.File.WriteAllText(m_config, json);
                }
                catch (System.Exception ex) {
                    global::Base.LogClass.WriteError(ex.ToString());
                }
            }

            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public static void Load() {
                try {
                    if (System.IO.File.Exists(m_config)) {
                        string data = System.IO.File.ReadAllText(m_config);
                        // A file whose JSON is the literal null deserializes to null and replaces
                        // the dictionary. Unreadable or malformed files are only logged, and the
                        // previous dictionary stays in place.
                        m_dic = Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, int>>(data);
                    }
                }
                catch (System.Exception ex) {
                    global::Base.LogClass.WriteError(ex.ToString());
                }
            }

            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public static int GetCount(global::Base.MCGAMECLIENT _game) {
                string hash = MCHash.MCHashSHA1.HashSHA1(System.Text.Encoding.Default.GetBytes(_game.MinecraftJarFile));
                if (m_dic.ContainsKey(hash)) {
                    return m_dic[hash];
                }
                else {
                    // A client that was never launched counts as zero rather than being treated as
                    // missing.
                    return 0;
                }
            }

            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public ClientRunCounter() {
            }
        }
    }

    namespace MCClient {
        internal class EditClientInfo {

            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public static void EditClienName(global::Base.MCGAMECLIENT _game, string _new_name) {
                // The in-memory name changes before the file is written, so a failed write leaves
                // the UI showing a name that is not saved.
                _game.MinecraftName = _new_name;
                UIThread.MainUIThread.RunOnUIThread(new System.Action(() => {
                    // Clearing DisplayMemberPath and then setting it back to the same name makes
                    // both combo boxes re-read MinecraftName, so the renamed client shows up
                    // without rebuilding the lists.
                    global::Base.MainWindow.thisFrm.comboBoxGameClient.DisplayMemberPath = "";
                    global::Base.MainWindow.thisFrm.comboBoxGameClientMods.DisplayMemberPath = "";
                    global::Base.MainWindow.thisFrm.comboBoxGameClient.DisplayMemberPath = "MinecraftName";
                    global::Base.MainWindow.thisFrm.comboBoxGameClientMods.DisplayMemberPath = "MinecraftName";
                }));
                // The name is written into RalnoRioClient.json in the client's jar folder. If
                // the file already exists it is loaded first, so any other keys in it are kept and
                // only ralnorio_name is replaced.
                string json_file = (_game.MinecraftJarPath + "\\RalnoRioClient.json");
                Newtonsoft.Json.Linq.JObject json = new Newtonsoft.Json.Linq.JObject();
                if (System.IO.File.Exists(json_file)) {
                    json = global::Base.EasyJson.GetJson(json_file);
                }

                json["ralnorio_name"] = _new_name;
                System.IO.File.WriteAllText((_game.MinecraftJarPath + "\\RalnoRioClient.json"), json.ToString());
            }

            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public static void UpdataClientResPackCount(global::Base.MCGAMECLIENT _game) {
                _game.MinecraftResPackCount = global::Base.GetGameClientData.CheckModCount((_game.MinecraftRunPath + "\\resourcepacks"));
            }

            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public static void UpdataClientModCount(global::Base.MCGAMECLIENT _game) {
                _game.MinecraftModCount = global::Base.GetGameClientData.CheckModCount(_game.MinecraftModPath);
            }

            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public EditClientInfo() {
            }
        }
    }

    namespace MCClient {
        internal class FindClientInfo {

            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public static bool ElfIdExist(string _http_elf_id) {
                System.Collections.ArrayList return_list = new System.Collections.ArrayList();
                // Null entries in the shared client list are skipped. A client whose json file has
                // been deleted from disk is not reported as existing.
                for (int i = 0; (i < global::Base.SearchGame.m_mc_client_list.Count); i++) {
                    if ((global::Base.SearchGame.m_mc_client_list[i] != null)) {
                        global::Base.MCGAMECLIENT mc_client = (global::Base.MCGAMECLIENT)global::Base.SearchGame.m_mc_client_list[i];
                        if (((mc_client.RalnoRioId == _http_elf_id)
                                    && System.IO.File.Exists(mc_client.MinecraftJsonFile))) {
                            return true;
                        }
                    }
                }

                return false;
            }

            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public static global::Base.MCGAMECLIENT JarFileExist(string _jar) {
                System.Collections.ArrayList return_list = new System.Collections.ArrayList();
                for (int i = 0; (i < global::Base.SearchGame.m_mc_client_list.Count); i++) {
                    if ((global::Base.SearchGame.m_mc_client_list[i] != null)) {
                        global::Base.MCGAMECLIENT mc_client = (global::Base.MCGAMECLIENT)global::Base.SearchGame.m_mc_client_list[i];
                        // The jar path comparison is an ordinary string equality, so it is
                        // case-sensitive and separator-sensitive.
                        if (((mc_client.MinecraftJarFile == _jar)
                                    && System.IO.File.Exists(mc_client.MinecraftJsonFile))) {
                            return mc_client;
                        }
                    }
                }

                return null;
            }

            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public static string GetGameVersion(global::Base.MCGAMECLIENT _game) {
                // A null client, an empty id, or an id that does not parse all give an empty
                // string. Callers test for this with IsNullOrEmpty.
                if (((_game == null)
                            || (_game.MinecraftId == ""))) {
                    return "";
                }

                string version_str = _game.MinecraftId;
                // Anything from the first hyphen on is dropped before parsing, so
                // "1.7.10-Forge10.13.4" becomes "1.7.10".
                if ((version_str.IndexOf("-") != -1)) {
                    // '如果有- 那么取-前面的字符串
                    version_str = version_str.Substring(0, version_str.IndexOf("-"));
                }

                // The Version object is built only to check the format. Strings such as "1.8" or
                // "1.7.10" pass, while a single number like "18w10a" or "1" throws and gives "".
                try {
                    System.Version version = new System.Version(version_str);
                }
                catch (System.Exception ex) {
                    return "";
                }

                return version_str;
            }

            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public static System.Version GetGameVersionEx(global::Base.MCGAMECLIENT _game) {
                // This does the same trimming as GetGameVersion but returns the parsed Version, or
                // null where GetGameVersion returns "".
                if (((_game == null)
                            || (_game.MinecraftId == ""))) {
                    return null;
                }

                string version_str = _game.MinecraftId;
                if ((version_str.IndexOf("-") != -1)) {
                    // '如果有- 那么取-前面的字符串
                    version_str = version_str.Substring(0, version_str.IndexOf("-"));
                }

                System.Version version = null;
                try {
                    version = new System.Version(version_str);
                }
                catch (System.Exception ex) {
                    return null;
                }

                return version;
            }

            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public static global::Base.MCGAMECLIENT GetCurrentDirectoryVersion(string _version, string _type) {
                try {
                    System.Collections.ArrayList return_list = new System.Collections.ArrayList();
                    for (int i = 0; (i < global::Base.SearchGame.m_mc_client_list.Count); i++) {
                        global::Base.MCGAMECLIENT mc_client = (global::Base.MCGAMECLIENT)global::Base.SearchGame.m_mc_client_list[i];
                        if (((mc_client != null)
                                    && (mc_client.MinecraftPath.IndexOf(System.IO.Directory.GetCurrentDirectory()) != -1))) {
                            System.Version game_version = GetGameVersionEx(mc_client);
                            // _version must parse as a Version. Otherwise this throws, the catch
                            // below returns null, and no client is found.
                            System.Version mc_version = new System.Version(_version);
                            // When game_version is null the code becomes -1, but both branches
                            // below also require a non-null game_version, so such clients never
                            // match.
                            int code = ((game_version != null) ? game_version.CompareTo(mc_version) : -1);
                            // _type must be exactly one of the two literal strings tested here.
                            // Any other value matches nothing and the method returns null.
                            if (((_type == "需要Forge版本Mod")
                                        && (mc_client.MinecraftForge && (game_version != null)))) {
                                // A client matches on an exact version, or when its version text
                                // appears inside _version. For example, a client at 1.7 matches a
                                // _version of "1.7.10", because "1.7" is a substring of it.
                                if ((code == 0) || (_version.IndexOf(game_version.ToString()) != -1)) {
                                    return mc_client;
                                }
                            }

                            if ((_type == "不需要Forge")
                                        && ((mc_client.MinecraftForge == false) && (game_version != null))) {
                                if ((code == 0) || (_version.IndexOf(game_version.ToString()) != -1)) {
                                    return mc_client;
                                }
                            }
                        }
                    }

                    return null;
                }
                catch (System.Exception ex) {
                    return null;
                }
            }

            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public FindClientInfo() {
            }
        }
    }

    namespace MainUtil {
        internal class MainUrl {

            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public MainUrl() {
            }
        }
    }
    namespace MainUtil {
        internal class MainWebBrowserSkin {
            public static string mElfSkinExe = (System.IO.Directory.GetCurrentDirectory() + "\\RalnoRioSkin.exe");

            public static string mElfSkinExeCache = (System.IO.Directory.GetCurrentDirectory() + "\\.ralnorio\\resources\\RalnoRioSkin.exe");

            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public static bool OpenUrl(string _url) {
                // The action comes from the "open" key in the link's query. Only download_elfskin
                // and open_url are handled; any other value returns false, so the caller can treat
                // the link normally.
                switch (global::Base.MCHttpRequest.GetUrlKey(_url, "open")) {
                    case "download_elfskin":
                        UIThread.MAIN_DOWNLOAD_ITEM down_item = new UIThread.MAIN_DOWNLOAD_ITEM();
                        down_item.type = UIThread.DownloadType.ElfSkin;
                        down_item.url = _url;
                        down_item.showName = "RalnoRio皮肤站";
                        UIThread.MainUIDownload.AddDownloadItem(down_item);
                        return true;
                    case "open_url":
                        // The local skin tool is started if it is already present. Otherwise the
                        // link is queued as a skin download.
                        if (System.IO.File.Exists(mElfSkinExe)) {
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

            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public MainWebBrowserSkin() {
            }
        }
    }
}

namespace Base {
    public class PropertyChangedBase : System.ComponentModel.INotifyPropertyChanged {
        /// <summary>
        /// Multicast event for property change notifications.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Notifies subscribers of the property change.
        /// </summary>
        /// <param name="propertyName">Name of the property used to notify listeners.</param>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void NotifyPropertyChanged(string propertyName) {
            // The handler is null when nothing is subscribed, so raising the event without this
            // check would throw.
            if ((PropertyChanged != null)) {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public PropertyChangedBase() {
        }
    }
}
namespace Base {
    public class BaseWindow : System.Windows.Window {

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public BaseWindow() {
            this.InitializeStyle();
            // The template parts are looked up only on Loaded, because the named parts of the
            // style's template do not exist before the template is applied.
            this.Loaded += this.BaseWindow_Loaded;
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InitializeEvent() {
            // This assumes the application resources hold a ControlTemplate named BaseWindowStyle
            // with the four named parts used here. If any part is missing, FindName returns null
            // and the event hookup throws.
            System.Windows.Controls.ControlTemplate res = ((System.Windows.Controls.ControlTemplate)(System.Windows.Application.Current.Resources["BaseWindowStyle"]));
            System.Windows.Controls.Button min = ((System.Windows.Controls.Button)(res.FindName("btnMiniScreen", this)));
            min.Click += this.MinButton_Click;
            System.Windows.Controls.Button maxBtn = ((System.Windows.Controls.Button)(res.FindName("btnSwitchScreen", this)));
            maxBtn.Click += this.MaxButton_Click;
            System.Windows.Controls.Button turn = ((System.Windows.Controls.Button)(res.FindName("btnCloseWindow", this)));
            turn.Click += this.CloseButton_Click;
            System.Windows.Controls.Border frame = ((System.Windows.Controls.Border)(res.FindName("titlebar", this)));
            frame.MouseMove += this.TitleBar_MouseMove;
            frame.MouseLeftButtonDown += (sender, e) => {
                // Double-clicking the title bar goes through the maximize button's Click, so it
                // toggles in the same way as pressing the button.
                if ((e.ClickCount >= 2)) {
                    maxBtn.RaiseEvent(new System.Windows.RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                }
            };
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InitializeStyle() {
            this.Style = ((System.Windows.Style)(System.Windows.Application.Current.Resources["window"]));
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void BaseWindow_Loaded(object e, System.Windows.RoutedEventArgs o) {
            this.InitializeEvent();
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void MinButton_Click(object e, System.Windows.RoutedEventArgs o) {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void MaxButton_Click(object e, System.Windows.RoutedEventArgs o) {
            this.WindowState = ((this.WindowState == System.Windows.WindowState.Normal) ? System.Windows.WindowState.Maximized : System.Windows.WindowState.Normal);
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CloseButton_Click(object e, System.Windows.RoutedEventArgs o) {
            this.Close();
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void TitleBar_MouseMove(object sender, System.Windows.Input.MouseEventArgs e) {
            // DragMove may only be called while the left button is down; otherwise it throws.
            if ((e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)) {
                this.DragMove();
            }
        }
    }
}

#pragma warning restore 1591
