/*
 * Builds and starts the Java command line for one Minecraft version directory, passed in as the
 * game's jar path. RunGame first calls InitRun, which reads the version json and merges in the
 * libraries of any parent versions. InitRun then finds the main jar, the working directory and the
 * argument template, and assembles the memory, property, natives-path and classpath parts,
 * downloading missing libraries and unpacking native jars along the way. SetArguments then fills
 * the template's placeholders with the player's values and appends extra and server options. The
 * whole line goes to a new Process, whose handle is returned to the caller.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Newtonsoft.Json.Linq;
using System.IO;
using Path = System.IO.Path;
using System.Diagnostics;
using System.Collections;
using System.Text;
using RalnoRio.Win;

namespace Base
{
    class StartMinecraft
    {
        /// <summary>
        /// Last path segment of m_path; it names both the version json and the jar inside that
        /// directory.
        /// </summary>
        string m_version_name;
        string m_player_name;
        /// <summary>
        /// Version directory, e.g. C:\g\.minecraft\versions\1.12.2; every other path is derived
        /// from it.
        /// </summary>
        string m_path;
        /// <summary>
        /// Two levels above m_path (C:\g\.minecraft for the example above); used as the process
        /// working directory and the root of libraries.
        /// </summary>
        string m_path_work;
        string m_arch;
        /// <summary>
        /// Argument template from the json; SetArguments replaces its placeholders in place, and
        /// InitRun reloads it before each launch.
        /// </summary>
        string m_minecraftArguments;
        string m_main_jar;
        string m_main_class;
        string m_main_assets;
        /// <summary>
        /// Set by GetCommandLibPath and read by LibrariesToPath when it unpacks native jars, so it
        /// must be filled before the classpath is built.
        /// </summary>
        string m_main_natives_path;
        string m_cmd_cp;
        string m_cmd_lib_path;
        string m_cmd_config;
        string m_cmd_mem_config;
        string m_assets_path;
        bool m_ignoreInvalidMinecraftCertificates = true;//忽略无效的Minecraft证书默认true
        bool m_ignorePatchDiscrepancies = true;//忽略补丁不一致默认true
        int m_xmx = 1024;//内存默认1024
        JObject m_json = null;//可用json
        JAVA_VER m_java;
        MCGAMECLIENT m_game;

        /// <summary>
        /// The arch text is looked up once here and later replaces ${arch} in native classifiers.
        /// _xmx is in megabytes.
        /// </summary>
        public StartMinecraft(JAVA_VER _java, MCGAMECLIENT _game, int _xmx = 1024)
        {
            m_java = _java;
            m_game = _game;
            m_path = _game.MinecraftJarPath;
            m_xmx = _xmx;
            if (_java.x64)
            {
                m_arch = LangRes.LangRes.Res("StartMinecraft_x64");
            }
            else
            {
                m_arch = LangRes.LangRes.Res("StartMinecraft_32");
            }
        }

        /// <summary>
        /// Runs every preparation step in a fixed order and turns any exception into a false result
        /// after logging it. The order matters: ReadJson fills m_json for GetMainJar and
        /// InitJsonCommand, and GetCommandLibPath sets the natives folder before GetCommandCP
        /// extracts into it.
        /// </summary>
        public bool InitRun()
        {
            try
            {
                //版本名称
                if (m_path != "")
                {
                    // With an empty path the version name stays null, and the path lookups that
                    // follow throw, so InitRun returns false.
                    m_version_name = Path.GetFileName(m_path);
                }
                m_json = ReadJson();
                //识别主文件
                m_main_jar = GetMainJar();
                // Directory.GetParent(m_path) is the versions folder and its Parent is the game
                // root.
                m_path_work = Directory.GetParent(m_path).Parent.FullName;

                InitJsonCommand();
                //获取依赖
                m_cmd_lib_path = GetCommandLibPath(ref m_main_natives_path);
                m_cmd_cp = GetCommandCP();
                m_cmd_config = GetCommandConfig();
                m_cmd_mem_config = GetCommandMemConfig();

                LogClass.Write(m_cmd_lib_path);
                LogClass.Write(m_cmd_config);
                LogClass.Write(m_cmd_mem_config);
                LogClass.Write(GetBaseCommand());
                return true;
            }
            catch (Exception e)
            {
                LogClass.WriteError(LangRes.LangRes.Res("StartMinecraft_ErrorRun") + e.ToString());
                return false;
            }

        }

        /// <summary>
        /// Calls InitRun on every launch, so the template and command parts are rebuilt fresh even
        /// if this object was used before. Failures come back as ok = false with a localized
        /// message instead of an exception.
        /// </summary>
        public STARTMINECRAFTRET RunGame(string _username, string _uuid, string _access_token, string _user_properties, string _user_type, string _other_cmd)
        {
            if (!InitRun())
            {
                return new STARTMINECRAFTRET() { ok = false, message = LangRes.LangRes.Res("StartMinecraft_ErrorInit") };
            }
            //运行
            try
            {
                //变量修改
                m_player_name = _username;
                // Must come after InitRun, which supplies the template and the version name this
                // step substitutes.
                string _cmd = SetArguments(_username,_uuid, _access_token, _user_properties, _user_type, _other_cmd);
                // The access token is replaced by *** before logging; the real token still goes
                // into the process arguments.
                LogClass.Write(HideSecret(GetBaseCommand() + " " + _cmd, _access_token));

                //初始化
                var _p = new Process();
                var _psi = _p.StartInfo;
                _psi.FileName = m_java.exe;
                _psi.Arguments = GetBaseCommand() + " " + _cmd;
                // Relative values such as "." for the game directory and the assets path resolve
                // against this folder.
                _psi.WorkingDirectory = m_path_work + @"\";
                _psi.UseShellExecute = false;//cmd输入输出必需要关闭
                LogClass.Write(_psi.FileName);
                LogClass.Write(_psi.WorkingDirectory);
                LogClass.Write(HideSecret(_psi.Arguments, _access_token));
                // On success the Process is handed back unwaited; the caller owns it from here.
                if (_p.Start())
                {
                    LogClass.Write(LangRes.LangRes.Res("StartMinecraft_OK1"));
                    return new STARTMINECRAFTRET() { ok = true, message = LangRes.LangRes.Res("StartMinecraft_OK2"), process = _p };

                }
                else
                {
                    //加载不成功！
                    LogClass.Write(LangRes.LangRes.Res("StartMinecraft_Error1"));
                    return new STARTMINECRAFTRET() { ok = false, message = LangRes.LangRes.Res("StartMinecraft_ErrorRun1") };

                }
            }
            catch (Exception e)
            {
                LogClass.WriteError(e.ToString());
                return new STARTMINECRAFTRET() { ok = false, message = LangRes.LangRes.Res("StartMinecraft_ErrorRun2") };
            }



        }

        
        /// <summary>
        /// Each Replace substitutes every occurrence of its placeholder. Player values go through
        /// QuoteArgument, so a name containing a space stays one argument. The game directory is
        /// either the quoted version path, when the game runs independently, or ".", meaning the
        /// working directory. _other_cmd is appended verbatim, so it needs its own leading space.
        /// </summary>
        public string SetArguments(string _username, string _uuid, string _accessToken, string _userProperties, string _userType, string _other_cmd)
        {
            m_player_name = _username;
            //变量替换
            m_minecraftArguments = m_minecraftArguments.Replace("${auth_player_name}", QuoteArgument(_username));//玩家名称
            m_minecraftArguments = m_minecraftArguments.Replace("${auth_uuid}", QuoteArgument(_uuid));//玩家UUID
            m_minecraftArguments = m_minecraftArguments.Replace("${auth_access_token}", QuoteArgument(_accessToken));//玩家token
            m_minecraftArguments = m_minecraftArguments.Replace("${token}", QuoteArgument(_accessToken));//玩家TOKEN
            m_minecraftArguments = m_minecraftArguments.Replace("${user_properties}", QuoteArgument(_userProperties));//用户标志
            m_minecraftArguments = m_minecraftArguments.Replace("${user_type}", QuoteArgument(_userType));//正版用户
            m_minecraftArguments = m_minecraftArguments.Replace("${version_name}", QuoteArgument(m_version_name));//启动核心版本
            if (m_game.MinecraftIndependent)
            {
                // Wrapped in plain quotes here rather than through QuoteArgument.
                m_minecraftArguments = m_minecraftArguments.Replace("${game_directory}", "\"" + m_game.MinecraftJarPath + "\"");//游戏目录
            }
            else
            {
                m_minecraftArguments = m_minecraftArguments.Replace("${game_directory}", ".");//游戏目录
            }
            
            // Assets path and index name are inserted unquoted.
            m_minecraftArguments = m_minecraftArguments.Replace("${assets_root}", m_assets_path);//游戏素材相对目录
            m_minecraftArguments = m_minecraftArguments.Replace("${game_assets}", m_assets_path);//游戏素材相对目录
            m_minecraftArguments = m_minecraftArguments.Replace("${assets_index_name}", m_main_assets);//游戏素材
            m_minecraftArguments = m_minecraftArguments.Replace("${version_type}", QuoteArgument(m_game.MinecraftType));//游戏素材

            m_minecraftArguments += _other_cmd;//第三方命令添加

            // Appends server options after the extra commands; an empty server setting adds
            // nothing.
            m_minecraftArguments += GetServerCommand(m_game.MinecraftServer);
            LogClass.Write(HideSecret(m_minecraftArguments, _accessToken));
            return m_minecraftArguments;
        }

        /// <summary>
        /// Returns the text unchanged when either string is null or empty, so an empty token never
        /// triggers a Replace.
        /// </summary>
        static string HideSecret(string _text, string _secret)
        {
            if (String.IsNullOrEmpty(_text) || String.IsNullOrEmpty(_secret))
            {
                return _text;
            }
            return _text.Replace(_secret, "***");
        }

        /// <summary>
        /// Applies the Windows command-line quoting rules: a value is left alone unless it holds a
        /// space, tab, newline, vertical tab or double quote. Backslashes are counted and written
        /// out only when the next character is known. Example: a"b becomes "a\"b", and C:\my dir\
        /// becomes "C:\my dir\\".
        /// </summary>
        static string QuoteArgument(string _value)
        {
            if (String.IsNullOrEmpty(_value) || _value.IndexOfAny(new char[] { ' ', '\t', '\n', '\v', '"' }) < 0)
            {
                return _value;
            }
            StringBuilder sb = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in _value)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                if (c == '"')
                {
                    // Backslashes before a quote are doubled and one more escapes the quote
                    // itself: \" becomes \\\".
                    sb.Append('\\', backslashes * 2 + 1);
                }
                else
                {
                    // Backslashes not followed by a quote are kept literally.
                    sb.Append('\\', backslashes);
                }
                sb.Append(c);
                backslashes = 0;
            }
            // Trailing backslashes are doubled so they don't escape the closing quote.
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }

        /// <summary>
        /// "host:port" becomes " --server host --port port", and a bare "host" gets port 25565. A
        /// value with more than one colon splits into three or more parts and produces an empty
        /// string.
        /// </summary>
        string GetServerCommand(string _server)
        {
            if (!String.IsNullOrEmpty(_server))
            {
                string result = string.Empty;
                string[] host_port = _server.Split(":".ToCharArray());
                if (host_port.Length == 2)
                {
                    result += " --server " + QuoteArgument(host_port[0]);
                    result += " --port " + QuoteArgument(host_port[1]);
                }
                else if (host_port.Length == 1)
                {
                    result += " --server " + QuoteArgument(host_port[0]);
                    result += " --port " + "25565";
                }

                return result;
            }
            return string.Empty;
        }

        /// <summary>
        /// Order is memory flags, -D properties, natives path, then classpath with the main class.
        /// The game arguments from SetArguments follow it in RunGame. Before InitRun the fields are
        /// null and this yields only spaces.
        /// </summary>
        public string GetBaseCommand()
        {
            return m_cmd_mem_config + " " + m_cmd_config + " " + m_cmd_lib_path + " " + m_cmd_cp;
        }
        /// <summary>
        /// 设置命令
        /// </summary>
        /// <param name="_ignoreInvalidMinecraftCertificates"></param>
        /// <param name="_ignorePatchDiscrepancies"></param>
        /// <returns></returns>
        public bool SetCommandConfig(bool _ignoreInvalidMinecraftCertificates, bool _ignorePatchDiscrepancies)
        {
            // These flags are read only when GetCommandConfig runs inside InitRun, so they must be
            // set before RunGame to take effect.
            m_ignoreInvalidMinecraftCertificates = _ignoreInvalidMinecraftCertificates;
            m_ignorePatchDiscrepancies = _ignorePatchDiscrepancies;

            return true;
        }
        /// <summary>
        /// 获取主文件文件地址
        /// </summary>
        /// <returns></returns>
        public string GetMainJar()
        {
            // For m_path ending in 1.12.2, the jar checked is m_path\1.12.2.jar.
            LogClass.Write(LangRes.LangRes.Res("StartMinecraft_GetMainJar") + Path.GetFileName(m_path));
            string _name = Path.GetFileName(m_path);
            //例如:主文件目录为 C:\Users\Administrator\AppData\Roaming\.minecraft\versions\1.12.2-forge1.12.2-14.23.2.2611\1.12.2-forge1.12.2-14.23.2.2611.jar
            //但存在C:\Users\Administrator\AppData\Roaming\.minecraft\versions\1.12.2-forge1.12.2-14.23.2.2611\1.12.2-forge1.12.2-14.23.2.2611-universal.jar
            //需要检测-universal

            if (File.Exists(m_path + @"\" + _name + ".jar"))
            {
                LogClass.Write(LangRes.LangRes.Res("StartMinecraft_GetMCPath1") + _name + @"\" + _name + ".jar");
                // The returned value is the resource text followed by name\name.jar, and it is
                // placed last on the classpath.
                return LangRes.LangRes.Res("StartMinecraft_GetMCPath1") + _name + @"\" + _name + ".jar";
            }
            //搜索方式，有这个说明需要额外的主文件
            LogClass.Write(LangRes.LangRes.Res("StartMinecraft_GetMCPathTry"));
            // A "jar" entry points to another version directory beside this one: a value of 1.12.2
            // gives versions\1.12.2\1.12.2.jar as an absolute path.
            if (m_json.Property("jar") != null)
            {
                string jar = Directory.GetParent(m_path).FullName + @"\" + m_json["jar"].ToString() + @"\" + m_json["jar"].ToString() + ".jar";
                LogClass.Write(LangRes.LangRes.Res("StartMinecraft_GetMainJar") + jar);
                return jar;
            }


            //默认情况直接读取jar
            return "";
        }

        /// <summary>
        /// 读取json
        /// </summary>
        /// <returns></returns>
        public JObject ReadJson()
        {
            // Loads versions\X\X.json for version X, then follows the inheritsFrom chain, nearest
            // parent first. Each parent's libraries are merged into this json's libraries array. A
            // missing assets value is taken from the first parent in the list.
            LogClass.Write(LangRes.LangRes.Res("StartMinecraft_GetMainJar") + Path.GetFileName(m_path));
            string _name = Path.GetFileName(m_path);
            JObject json = EasyJson.GetJson(m_path + @"\" + _name + ".json");
            if (json != null)
            {
                try
                {
                    /*
                     检测版本继承
                     */
                    if (json.Property("inheritsFrom") != null)
                    {
                        ArrayList json_list = new ArrayList();
                        // A parent that cannot be loaded leads to an exception in the Property
                        // call that follows, which the catch below rethrows.
                        JObject parent_json = GetInheritsFrom(json["inheritsFrom"].ToString());
                        json_list.Add(parent_json);
                        while (parent_json.Property("inheritsFrom") != null)
                        {
                            parent_json = GetInheritsFrom(parent_json["inheritsFrom"].ToString());
                            json_list.Add(parent_json);
                        }
                        //合并libraries
                        foreach (JObject parent in json_list)
                        {
                            ((JArray)json["libraries"]).Merge((JArray)parent["libraries"]);
                            //存在资源版本
                            if (json.Property("assets") == null)
                            {
                                // Once set from the nearest parent, later parents no longer
                                // replace it because the property now exists.
                                json["assets"] = parent["assets"];
                            }
                        }
                        LogClass.Write(LangRes.LangRes.Res("StartMinecraft_GetMainJarJson") + json_list.Count.ToString());
                        LogClass.Write(LangRes.LangRes.Res("StartMinecraft_GetMainJarJson") + json.ToString());
                    }
                }
                catch (Exception)
                {
                    // A parent json that cannot be read or merged fails the start in InitRun
                    // instead of launching with the parent's libraries left out.
                    throw;
                }
            }
            return json;
        }

        public JObject GetInheritsFrom(string _inherits_from)
        {
            // Parents are looked up as sibling directories: inheritsFrom 1.12.2 reads
            // versions\1.12.2\1.12.2.json.
            return EasyJson.GetJson(Directory.GetParent(m_path).FullName + @"\" + _inherits_from + @"\" + _inherits_from + ".json");
        }
        /// <summary>
        /// 初始化json命令
        /// </summary>
        /// <returns></returns>
        public bool InitJsonCommand()
        {
            // Reads the template, main class and asset index from the merged json. A json without
            // minecraftArguments or mainClass throws here, which InitRun reports as failure. The
            // return value is false in every case, and InitRun ignores it.
            JObject json = m_json;
            if (json != null)
            {
                LogClass.Write(LangRes.LangRes.Res("StartMinecraft_InitJson"));
                m_minecraftArguments = json["minecraftArguments"].ToString();
                LogClass.Write(m_minecraftArguments);
                m_main_class = json["mainClass"].ToString();
                LogClass.Write(m_main_class);
                // The configured assets path is prefixed with "." so it resolves against the
                // working directory.
                m_assets_path = "." + m_game.MinecraftAssetsPath;
                if (json.Property("assets") != null)
                {
                    m_main_assets = json["assets"].ToString();
                }
                else
                {
                    LogClass.Write(LangRes.LangRes.Res("StartMinecraft_GetMainJarJs1"));
                }
                LogClass.Write(m_main_assets);
                return false;
            }
            return false;
        }
        /// <summary>
        /// 依赖json转路径
        /// </summary>
        /// <param name="_item"></param>
        /// <param name="_url"></param>
        /// <returns></returns>
        public string LibrariesToPath(JObject _item, out string _url)
        {
            // Turns a library entry into a path relative to the libraries folder, downloading the
            // file if it is absent. It returns "" when the entry's rules exclude it, when it has
            // no native for this OS, or when it is a native jar. Native jars are unpacked into the
            // natives folder instead of joining the classpath.
            if (!MCLibraries.CheckLibrariesRules(_item))
            {
                _url = "";
                return "";
            }
            //转化
            string[] info = _item["name"].ToString().Split(":".ToCharArray(), 2);
            string path = "";
            if (info.Length == 2)
            {
                path = info[0].Replace(".", @"\");
                path += @"\";
                path += info[1].Replace(":", @"\");
                path += @"\";
                path += info[1].Replace(":", "-");
                if (_item.Property("natives") != null)
                {
                    // natives maps OS keys to classifiers; a classifier such as
                    // natives-windows-${arch} gets the arch text from the constructor.
                    if (_item["natives"][m_java.osself] == null)
                    {
                        //如果不存在这个natives,退出
                        _url = "";
                        return "";
                    }
                    string classifier = _item["natives"][m_java.osself].ToString();
                    classifier = classifier.Replace("${arch}", m_arch);
                    path += "-" + classifier;
                }
                path += ".jar";
            }
            //下载组装
            string url = path.Replace(@"\", @"/");//url是必需的
            _url = url;
            string absolute_path = m_path_work + @"\libraries\" + path;
            if (!File.Exists(absolute_path))
            {
                //下载库选项
                MCLibraries mcl = new MCLibraries();
                //下载
                WinRunGame.ShowText(LangRes.LangRes.Res("StartMinecraft_Download") + Path.GetFileName(absolute_path));
                mcl.DownLibraries(url, m_path_work + @"\libraries\" + path, path);
            }
            //natives类型不需要增加jar
            if (_item.Property("natives") != null)
            {
                LogClass.Write(LangRes.LangRes.Res("StartMinecraft_Files") + m_path_work + @"\libraries\" + path + " " + m_main_natives_path);
                if (File.Exists(m_path_work + @"\libraries\" + path))
                {
                    // Extraction happens only if the file exists, so a failed download silently
                    // leaves this native out.
                    Zip.UnZip(m_path_work + @"\libraries\" + path, m_main_natives_path);
                }
                _url = "";
                return "";
            }
            return path;
        }
        /// <summary>
        /// 获取命令行cp
        /// 键名运行命令行
        /// </summary>
        /// <returns></returns>
        public string GetCommandCP()
        {
            // Joins the absolute path of every classpath library with ';' and appends the main
            // jar. The result is -cp "lib1;lib2;main.jar" mainClass. It requires a libraries array
            // in the json, and each call may download and unpack files through LibrariesToPath.
            JObject _json = m_json;
            if (_json != null)
            {
                string librares = "";
                LogClass.Write(LangRes.LangRes.Res("StartMinecraft_LibPath"));
                JArray _array = (JArray)_json["libraries"];
                int count = 0;
                foreach (JObject _item in _array)
                {
                    string url;
                    string _lib = LibrariesToPath(_item, out url);
                    if (_lib != "" && _lib != null)
                    {
                        
                        string _lib_file = m_path_work + @"\libraries\" + _lib;
                        LogClass.Write(_lib_file);
                        if (File.Exists(_lib_file))
                        {
                            count++;
                        }
                        librares += _lib_file + ";";
                        
                    }
                }
                librares = "-cp \"" + librares + m_main_jar + "\" " + m_main_class;
                LogClass.Write(librares);
                //-Djava.library.path=共享模组目录 -cp 依赖吧+ " " + 版本名 + " " + 结尾 + " " + 参数
                return librares;
            }
            return "";
        }
        /// <summary>
        /// 获取额外的环境变量
        /// :获取参数目录
        /// </summary>
        /// <returns></returns>
        public string GetCommandLibPath(ref string _path)
        {
            // The checked folder is m_path_work\natives; if it exists it is reused as the library
            // path.
            if (Directory.Exists(Directory.GetParent(m_path).Parent.FullName + @"\natives"))
            {
                //已有本版本的natives，应该是31x，或者下载次的
                _path = m_path_work + @"\natives";
                return "-Djava.library.path=\"" + _path + "\"";
            }
            //存在依赖库
            if (Directory.Exists(Directory.GetParent(m_path).Parent.FullName + @"\natives"))
            {
                //Foge或者在服务器方式
                _path = m_path_work + @"\natives";
                return "-Djava.library.path=\"" + _path + "\"";
            }
            //natives不存在
            _path = m_path + @"\natives";
            Directory.CreateDirectory(_path);
            return "-Djava.library.path=\"" + _path + "\"";
        }

        /// <summary>
        /// Always returns an empty string.
        /// </summary>
        public string GetJVMCommand()
        {
            return "";
        }
        /// <summary>
        /// 获取运行内存配置命令
        /// </summary>
        /// <returns></returns>
        public string GetCommandMemConfig()
        {
            // Fixed JVM flags, with the heap limit taken from m_xmx: the default 1024 gives
            // -Xmx1024M.
            return @"-Xincgc -XX:MinHeapFreeRatio=20 -XX:MaxHeapFreeRatio=40 -XX:+OptimizeStringConcat -XX:+UseConcMarkSweepGC -XX:+AggressiveOpts -Xmn128M -Dfile.encoding=utf-8 -Xmx" + m_xmx.ToString() + "M";
        }

        public string GetCommandConfig()
        {
            //读取设置
            //是否忽略重复验证
            return "-Dminecraft.ignoreInvalidMinecraftCertificates=" + m_ignoreInvalidMinecraftCertificates.ToString().ToLower() + " -Dfml.ignorePatchDiscrepancies=" + m_ignorePatchDiscrepancies.ToString().ToLower();
        }
    }
}
