/*
 * Holds the launcher's saved settings and a background usage counter. AppConfig keeps one shared
 * ELFCONFIG. Init loads it from a JSON file in the app data folder and falls back to InitDef
 * defaults when the file is missing, has another save version or fails to load. Save writes it
 * back. EasyCounter gathers per-key counts from SetKey and, once ThreadCounterStart has run, posts
 * them every three minutes as a hashed form string and then clears them.
 */
#region Using

using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Management;
using System.Windows.Forms.Integration;
using System.Threading;
using System.Threading.Tasks;

using Ionic.Zip;

using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

using Substrate.Nbt;
using Substrate.Core;

using MCElf.Ui.Controls;


#endregion

namespace Base {
    /// <summary>
    /// Settings bag with no logic of its own. Json.NET reads and writes it through the public
    /// properties, so the property names are the keys in the file, such as configSaveVersion, which
    /// Init checks. Renaming a property means files already on disk lose that value.
    /// </summary>
    class ELFCONFIG {
        int _configSaveVersion;
        int _mainGameIndex;
        string _mainGameJarPath;
        int _mainGameSizeIndex;
        int _mainGameModsIndex;

        int _configMemory;
        bool _configMemoryAuto;
        int _configJavaIndex;
        string _configJavaPath;
        int _configGameSizeWidth;
        int _configGameSizeHigh;

        int _configLoginModeIndex;
        string _configLoginPlayerName;
        string _configLoginEMail;
        string _configLoginPassword;
        string _clientToken;

        JObject _mojangAuthJson;
        LOGINDATA _mojangAuthData;

        int _cacheExitMode;
        int _cacheExitModeSave;

        string _headImageName;

        public int configSaveVersion {
            get { return _configSaveVersion; }
            set { _configSaveVersion = value; }
        }

        public int mainGameIndex {
            get { return _mainGameIndex; }
            set { _mainGameIndex = value; }
        }

        public string mainGameJarPath {
            get { return _mainGameJarPath; }
            set { _mainGameJarPath = value; }
        }

        public int mainGameSizeIndex {
            get { return _mainGameSizeIndex; }
            set { _mainGameSizeIndex = value; }
        }

        public int mainGameModsIndex {
            get { return _mainGameModsIndex; }
            set { _mainGameModsIndex = value; }
        }

        public int configMemory {
            get { return _configMemory; }
            set { _configMemory = value; }
        }

        public bool configMemoryAuto {
            get { return _configMemoryAuto; }
            set { _configMemoryAuto = value; }
        }

        public int configJavaIndex {
            get { return _configJavaIndex; }
            set { _configJavaIndex = value; }
        }

        public string configJavaPath {
            get { return _configJavaPath; }
            set { _configJavaPath = value; }
        }

        public int configGameSizeWidth {
            get { return _configGameSizeWidth; }
            set { _configGameSizeWidth = value; }
        }

        public int configGameSizeHigh {
            get { return _configGameSizeHigh; }
            set { _configGameSizeHigh = value; }
        }

        public int configLoginModeIndex {
            get { return _configLoginModeIndex; }
            set { _configLoginModeIndex = value; }
        }

        public string configLoginPlayerName {
            get { return _configLoginPlayerName; }
            set { _configLoginPlayerName = value; }
        }

        public string configLoginEMail {
            get { return _configLoginEMail; }
            set { _configLoginEMail = value; }
        }

        public string configLoginPassword {
            get { return _configLoginPassword; }
            set { _configLoginPassword = value; }
        }

        public string clientToken {
            get { return _clientToken; }
            set { _clientToken = value; }
        }

        public JObject mojangAuthJson {
            get { return _mojangAuthJson; }
            set { _mojangAuthJson = value; }
        }

        public LOGINDATA mojangAuthData {
            get { return _mojangAuthData; }
            set { _mojangAuthData = value; }
        }

        public int cacheExitMode {
            get { return _cacheExitMode; }
            set { _cacheExitMode = value; }
        }

        public int cacheExitModeSave {
            get { return _cacheExitModeSave; }
            set { _cacheExitModeSave = value; }
        }

        public string headImageName {
            get { return _headImageName; }
            set { _headImageName = value; }
        }
    }

    class AppConfig {

        /// <summary>
        /// Init may replace this with a newly deserialized object, so a reference taken before Init
        /// would point at the old one.
        /// </summary>
        public static ELFCONFIG m_config = new ELFCONFIG();

        /// <summary>
        /// Built once when AppConfig's static fields initialize, so App.AppDataPath must already
        /// hold its value by then.
        /// </summary>
        public static string m_config_path = App.AppDataPath + @"\TheMCLELF.json";

        /// <summary>
        /// 初始化配置
        /// </summary>
        public static void InitDef() {
            // Sets values on the current m_config object rather than a new one, so fields not set
            // here keep what the object already held. On a first run that means 0, false or null,
            // e.g. mainGameIndex stays 0. Nothing is written to disk until Save is called.
            m_config.configSaveVersion = 1;
            m_config.configMemory = GetMemory.GetAutoMem();
            m_config.configGameSizeWidth = 1024;
            m_config.configGameSizeHigh = 768;
            m_config.mainGameSizeIndex = 0;
            m_config.configJavaIndex = -1;
            m_config.configLoginModeIndex = 0;
            m_config.configLoginPlayerName = "Steve";
            // Format "N" gives 32 hex digits with no hyphens, the same format Init uses when a
            // loaded file has no token.
            m_config.clientToken = Guid.NewGuid().ToString("N");
            m_config.configLoginEMail = "";
            m_config.headImageName = "";
            // Runs on every reset to defaults, including a version mismatch or a load error, not
            // only on the first start.
            MCFile.AppShortcutToDesktopLnk("电脑玩 Minecraft 煎蛋包 免费启动器 我的世界 v1.2");
        }

        /// <summary>
        /// APP初始化
        /// </summary>
        public static bool Init() {

            // Returns true only when an existing file with save version 1 was read. Every false
            // path has applied InitDef instead, and an exception from reading, parsing or the
            // fix-ups below takes the same fallback.
            try {

                if(!File.Exists(m_config_path)) {
                    InitDef();
                    return false;
                }

                JObject _json = JObject.Parse(File.ReadAllText(m_config_path));

                // The version is checked on a loose parse first, so a file with another version is
                // thrown away whole instead of being mapped into ELFCONFIG.
                if(EasyJson.GetString(_json, "configSaveVersion") != (1).ToString()) {
                    InitDef();
                    return false;
                }

                // The file is read a second time, and the new object replaces m_config.
                m_config = JsonConvert.DeserializeObject<ELFCONFIG>(File.ReadAllText(m_config_path));



                // A file without a token gets a fresh one, saved at once so the next start reuses
                // it.
                if(string.IsNullOrEmpty(m_config.clientToken)) {
                    m_config.clientToken = Guid.NewGuid().ToString("N");
                    Save();
                }

                // A stored 0 counts as unset, so memory 0 becomes GetAutoMem's value and a 0 x 0
                // size becomes 1024 x 768. Any nonzero value, even a negative one, is kept.
                m_config.configMemory = SetDefInt(m_config.configMemory, GetMemory.GetAutoMem());
                m_config.configGameSizeWidth = SetDefInt(m_config.configGameSizeWidth, 1024);
                m_config.configGameSizeHigh = SetDefInt(m_config.configGameSizeHigh, 768);

                // Brings a missing name into line with the empty-string default that InitDef sets.
                if(m_config.headImageName == null) {
                    m_config.headImageName = "";
                }

            } catch(Exception) {
                InitDef();
                return false;
            }

            return true;
        }

        /// <summary>
        /// SetDefInt(0, 1024) returns 1024; SetDefInt(800, 1024) returns 800.
        /// </summary>
        public static int SetDefInt(int _now, int _def) {

            if(_now == 0) {
                return _def;
            }

            return _now;
        }

        /// <summary>
        /// 保存配置
        /// </summary>
        public static void Save() {

            // Serializes the whole object, login fields included, and overwrites the file. Any
            // error is swallowed, so callers cannot tell whether the save worked.
            try {
                File.WriteAllText(m_config_path, JsonConvert.SerializeObject(m_config));
            } catch(Exception) { }
        }

        /// <summary>
        /// 设置配置
        /// </summary>
        public static void SetConfig(string _key, object _value) {
        }
    }

    // 计数器
    class EasyCounter {

        /// <summary>
        /// Maps each key string to a boxed int. Every access goes through lock(m_counts), because
        /// SetKey is public while the counter task reads and clears the table.
        /// </summary>
        static Hashtable m_counts = new Hashtable();

        public static void ThreadCounterStart() {
            // The task loops forever, so each call starts another sender.
            Task _task = new Task(ThreadCounter);
            _task.Start();
        }

        static void ThreadCounter() {

            while(true) {

                // Check runs before the first sleep: one send attempt right away, then one every
                // 180000 ms.
                Check();
                System.Threading.Thread.Sleep(1000 * 60 * 3);
            }
        }

        public static void SetKey(string _key) {

            lock(m_counts) {

                // The count is stored as an object, so it is unboxed, incremented and stored back.
                // A new key starts at 1.
                if(m_counts.ContainsKey(_key)) {

                    int _now = (int)m_counts[_key];
                    _now++;
                    m_counts[_key] = _now;

                } else {
                    m_counts.Add(_key, 1);
                }
            }
        }

        static void Check() {

            try {

                // Counts are taken and cleared under the lock before the post. Keys set during the
                // request go into the next batch, and a failed post does not put the taken counts
                // back.
                string _upstring = GetNowUpdataString();

                if(_upstring != "") {
                    MCHttpRequest.HttpPost("http://stats.example/Api/GetVersoin/Count/main", _upstring);
                }

            } catch(Exception _e) {
                // Logged and not rethrown, which keeps ThreadCounter's loop running.
                LogClass.WriteError(_e.ToString());
            }
        }

        static string GetNowUpdataString() {

            string _subkey;
            string _count;
            string _app_key = "YOUR_APP_KEY";
            string _md5 = "";

            lock(m_counts) {

                if(GetNowAllKey(out _subkey, out _count)) {

                    // The hash covers count, app key, subkey and salt in that order, so changing
                    // the order changes every hash.
                    _md5 = MCHash.HashMD5.GetMD5Str(_count + _app_key +  _subkey + "YOUR_COUNTER_SALT");

                    m_counts.Clear();

                    return "key=" + _app_key + "&subkey=" + _subkey + "&count=" + _count + "&md5=" + _md5;
                }
            }

            return "";
        }

        /// <summary>
        /// The caller must hold the lock on m_counts. Keys and counts are joined in one pass, so
        /// the nth count belongs to the nth key. For example, a=2 and b=1 could give "a,b" and
        /// "2,1", in Hashtable order rather than insertion order. Returns false with empty strings
        /// when nothing was counted.
        /// </summary>
        static bool GetNowAllKey(out string _subkey, out string _count) {

            if(m_counts.Count == 0) {
                _subkey = "";
                _count = "";
                return false;
            }

            string _subkey_s = "";
            string _count_s = "";

            foreach(DictionaryEntry _de in m_counts) {
                _subkey_s = _subkey_s + _de.Key + ",";
                _count_s = _count_s + _de.Value + ",";
            }

            // The loop leaves one trailing comma on each string, which these checks strip. They
            // never see an empty string, because the Count check has already returned.
            if(_subkey_s.Substring(_subkey_s.Length - 1, 1) == ",") {
                _subkey_s = _subkey_s.Substring(0, _subkey_s.Length - 1);
            }

            if(_count_s.Substring(_count_s.Length - 1, 1) == ",") {
                _count_s = _count_s.Substring(0, _count_s.Length - 1);
            }

            _subkey = _subkey_s;
            _count = _count_s;
            return true;
        }
    }

    class MCGAMESIZE {

        string _size_name;  // 说明
        string _cmd;        // 分辨率

        public string size_name {
            get { return _size_name; }
            set { _size_name = value; }
        }

        public string cmd {
            get { return _cmd; }
            set { _cmd = value; }
        }
    }

    /// <summary>
    /// Pairs a memory value with its display text, both kept as strings.
    /// </summary>
    class MCGAMEMEM {

        string _mem;
        string _show_name;

        public string mem {
            get { return _mem; }
            set { _mem = value; }
        }

        public string show_name {
            get { return _show_name; }
            set { _show_name = value; }
        }
    }

    class GameSize {



    }
}
