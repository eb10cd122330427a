/*
 * Keeps a shared static list of detected Java runtimes, discovers them by scanning folders, stores
 * them as JSON and picks one for launching. The discovery methods hand each candidate folder to
 * GetJavaVerWithJavaPath. That method reads the folder's release file through
 * GetJavaReleaseStringEx, builds a JAVA_VER and appends it to m_java_list unless its exe is
 * already listed. Load appends the saved entries and rebuilds each one from disk through
 * ReloadJavaVer, while UpdataJavaList and GetAllJavaVer prune entries whose exe has vanished and
 * then call Save. AutoSelectJava scores the entries and returns the best one. The rebuild and
 * prune methods replace m_java_list with a new ArrayList rather than editing it in place.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Base
{
    class SearchJava
    {
        /// <summary>
        /// Untyped list of JAVA_VER. ReloadJavaVer drops a runtime that no longer qualifies.
        /// </summary>
        public static ArrayList m_java_list = new ArrayList();
        //取出环境变量中ProgramFiles的安装路径 
        public static int GetProgramFilesPath(out string _programFiles, out string _programFiles_x86)
        {
            // Both outputs are read from the environment unchanged; the return value is always 0
            // and carries no status.
            _programFiles = Environment.GetEnvironmentVariable("ProgramFiles");
            _programFiles_x86 = Environment.GetEnvironmentVariable("ProgramFiles(x86)");
            return 0;
        }
        // 更新当前Java列表
        public static JAVA_VER[] UpdataJavaList()
        {
            // Keeps, in list order, only non-null entries whose exe file still exists; unlike
            // GetAllJavaVer it does not remove duplicate exe paths.
            ArrayList _save_list = new ArrayList();
            for (int i = 0; i < m_java_list.Count; i++)
            {
                JAVA_VER _check_java = (JAVA_VER)(m_java_list[i]);
                if (_check_java != null && System.IO.File.Exists(_check_java.exe))
                {
                    _save_list.Add(m_java_list[i]);
                }
            }
            // The pruned list replaces the shared one before Save, so the file reflects the pruned
            // state; if every entry was dropped, Save writes nothing.
            m_java_list = _save_list;
            Save();
            return (JAVA_VER[])_save_list.ToArray(typeof(JAVA_VER));
        }
        /// <summary>
        /// Scores every entry from 0 to 3: one point if its exe path contains the current directory
        /// (compared in lower case), one if its bitness matches the system, one if ver is exactly
        /// "1.8". Entries whose exe is missing stay in the running with score 0.
        /// </summary>
        public static JAVA_VER AutoSelectJava()
        {
            if (m_java_list.Count == 0) return null;
            Dictionary<JAVA_VER, int> dic = new Dictionary<JAVA_VER, int>();
            for (int i = 0; i < m_java_list.Count; i++)
            {
                JAVA_VER _check_java = (JAVA_VER)(m_java_list[i]);

                bool _64bit = MCSysem.Is64BitSys();
                int _rank = 0;
                if (_check_java != null && System.IO.File.Exists(_check_java.exe))
                {
                    if (_check_java.exe.ToLower().IndexOf(Directory.GetCurrentDirectory().ToLower()) != -1)
                        _rank += 1;
                    if (_64bit == _check_java.x64)
                        _rank += 1;
                    if ("1.8" == _check_java.ver)
                        _rank += 1;
                }
                // Example: on a 64-bit system, an x64 entry with ver "1.8" under the working
                // directory scores 3, while a 32-bit entry with ver "1.8.0" elsewhere scores 0.
                dic.Add(_check_java, _rank);
            }

            // OrderByDescending is a stable sort, so among equal scores the entry earliest in
            // m_java_list wins; the loop returns on its first pass.
            foreach (KeyValuePair<JAVA_VER, int> objDic in dic.OrderByDescending(objDic => objDic.Value))
            {
                return objDic.Key;
            }
            return null;
        }
        /// <summary>
        /// This is a substring test, not equality: ver "1.8.0" matches an array item "1.8", and it
        /// also matches an item "8". An empty array gives false.
        /// </summary>
        public static bool VersionExistJArray(string _version, JArray _array)
        {
            foreach (JValue item in _array)
            {
                if (_version.IndexOf(item.Value.ToString()) != -1) return true;
            }
            return false;
        }
        /// <summary>
        /// Uses the same scoring as the parameterless overload, but only entries whose ver contains
        /// one of the given strings are scored; returns null when none qualify.
        /// </summary>
        public static JAVA_VER AutoSelectJava(JArray _version)
        {
            if (m_java_list.Count == 0) return null;
            Dictionary<JAVA_VER, int> dic = new Dictionary<JAVA_VER, int>();
            for (int i = 0; i < m_java_list.Count; i++)
            {
                JAVA_VER _check_java = (JAVA_VER)(m_java_list[i]);
                if (VersionExistJArray(_check_java.ver, _version))
                {
                    bool _64bit = MCSysem.Is64BitSys();
                    int _rank = 0;
                    if (_check_java != null && System.IO.File.Exists(_check_java.exe))
                    {
                        if (_check_java.exe.ToLower().IndexOf(Directory.GetCurrentDirectory().ToLower()) != -1)
                            _rank += 1;
                        if (_64bit == _check_java.x64)
                            _rank += 1;
                        if ("1.8" == _check_java.ver)
                            _rank += 1;
                    }
                    dic.Add(_check_java, _rank);
                }
            }
            if (dic.Count == 0)
                return null;

            foreach (KeyValuePair<JAVA_VER, int> objDic in dic.OrderByDescending(objDic => objDic.Value))
            {
                return objDic.Key;
            }
            return null;
        }

        /// <summary>
        /// Writes the non-null entries as a JSON array to the java_list file under App.AppDataPath,
        /// overwriting it. An empty list writes nothing and returns false; any IO or serialization
        /// exception also yields false.
        /// </summary>
        public static bool Save()
        {
            try
            {
                if (m_java_list.Count == 0)
                    return false;
                System.Collections.ArrayList _save_list = new System.Collections.ArrayList();
                for (int i = 0; i < m_java_list.Count; i++)
                {
                    if (m_java_list[i] != null)
                        _save_list.Add(m_java_list[i]);
                }
                File.WriteAllText(App.AppDataPath + RalnoRio_Strings.SearchJava.java_list, JsonConvert.SerializeObject(_save_list));

                return true;
            }
            catch (Exception)
            {

                return false;
            }

        }
        /// <summary>
        /// Entries from the file are appended to whatever m_java_list already holds rather than
        /// replacing it. ReloadJavaVer then re-reads every entry from its folder, so stored fields
        /// other than path are not relied upon. The result is true only if at least one entry
        /// survives; a missing file or any exception gives false.
        /// </summary>
        public static bool Load()
        {
            try
            {
                if (System.IO.File.Exists(App.AppDataPath + RalnoRio_Strings.SearchJava.java_list))
                {
                    m_java_list.AddRange(JsonConvert.DeserializeObject<JAVA_VER[]>(File.ReadAllText(App.AppDataPath + RalnoRio_Strings.SearchJava.java_list)));
                    ReloadJavaVer();
                    return (m_java_list.Count > 0);
                }
                return false;

            }
            catch (Exception)
            {

                return false;
            }
        }
        public static void ReloadJavaVer()
        {
            // Unlike GetJavaVerWithJavaPath, the rebuild does not check for duplicate exe paths,
            // so duplicates present before the call remain.
            ArrayList _save_list = new System.Collections.ArrayList();
            for (int i = 0; i < m_java_list.Count; i++)
            {
                if (m_java_list[i] != null)
                {
                    // The entry is rebuilt from its folder. It is dropped when the folder no
                    // longer qualifies.
                    JAVA_VER _new_java = UpdataJavaVerWithJavaPath(((JAVA_VER)(m_java_list[i])).path);
                    if (_new_java != null)
                        _save_list.Add(_new_java);
                }
            }
            m_java_list = _save_list;
        }
        /// <summary>
        /// Drops nulls, entries whose exe is missing, and later entries whose exe matches an
        /// earlier one ignoring case, so the first occurrence wins. It then saves and returns the
        /// result in list order.
        /// </summary>
        public static JAVA_VER[] GetAllJavaVer()
        {
            ArrayList _save_list = new System.Collections.ArrayList();
            for (int i = 0; i < m_java_list.Count; i++)
            {
                if (m_java_list[i] != null)
                {
                    JAVA_VER _new_java = (JAVA_VER)m_java_list[i];
                    if (System.IO.File.Exists(_new_java.exe) && (!CheckListContains(_save_list, _new_java)))
                        _save_list.Add(_new_java);
                }
            }
            m_java_list = _save_list;
            Save();
            return (JAVA_VER[])_save_list.ToArray(typeof(JAVA_VER));
        }

        /// <summary>
        /// Membership is by exe path compared in lower case; other fields such as ver or path are
        /// ignored. A null argument counts as absent.
        /// </summary>
        public static bool CheckListContains(JAVA_VER _java)
        {
            if (_java == null)
                return false;
            foreach (JAVA_VER _item in m_java_list)
            {
                if (_item != null && (_item.exe.ToLower() == _java.exe.ToLower()))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same test against a caller-supplied list, which GetAllJavaVer uses to dedupe while it
        /// builds its new list.
        /// </summary>
        public static bool CheckListContains(ArrayList _list, JAVA_VER _java)
        {
            if (_java == null)
                return false;
            foreach (JAVA_VER _item in _list)
            {
                if (_item != null && (_item.exe.ToLower() == _java.exe.ToLower()))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 搜索java根路径
        /// </summary>
        /// <returns></returns>
        public static JAVA_VER[] SearchJavaPath()
        {
            // SpeedFindPath is given the java folder and exe names and started with 5. Each path
            // it reports is offered to GetJavaVerWithJavaPath, which appends qualifying runtimes.
            SpeedFindPath pathFind = new SpeedFindPath(RalnoRio_Strings.SearchJava.filename_java, RalnoRio_Strings.SearchJava.filename_java_exe);
            pathFind.Start(5);
            System.Collections.ArrayList _found_paths = pathFind.GetPathFind();
            foreach (string _path in _found_paths)
            {
                GetJavaVerWithJavaPath(_path);

            }

            // The returned array is the whole shared list, including entries found before this
            // call, not just the ones from this search.
            return (JAVA_VER[])m_java_list.ToArray(typeof(JAVA_VER));
        }
        public static JAVA_VER[] SearchJavaPathNowPath()
        {
            SpeedFindPath pathFind = new SpeedFindPath(RalnoRio_Strings.SearchJava.filename_java, RalnoRio_Strings.SearchJava.filename_java_exe);
            // Same search as SearchJavaPath, but started from the current working directory.
            pathFind.Start(5, Directory.GetCurrentDirectory());
            System.Collections.ArrayList _found_paths = pathFind.GetPathFind();
            foreach (string _path in _found_paths)
            {
                GetJavaVerWithJavaPath(_path);

            }

            return (JAVA_VER[])m_java_list.ToArray(typeof(JAVA_VER));
        }
        public static JAVA_VER[] SearchJavaPathFromPath(string _path)
        {
            SpeedFindPath pathFind = new SpeedFindPath(RalnoRio_Strings.SearchJava.filename_java, RalnoRio_Strings.SearchJava.filename_java_exe);
            // Same search, rooted at the caller's folder.
            pathFind.Start(5, _path);
            System.Collections.ArrayList _found_paths = pathFind.GetPathFind();
            foreach (string __path in _found_paths)
            {
                GetJavaVerWithJavaPath(__path);

            }

            return (JAVA_VER[])m_java_list.ToArray(typeof(JAVA_VER));
        }
        public static string SearchJavaSystemPath()
        {
            // Offers each immediate subfolder of the Java folder under Program Files to
            // GetJavaVerWithJavaPath. When the x86 variable is not an empty string, the same
            // folder under Program Files (x86) is scanned too. Results land in m_java_list, and
            // the returned string is always empty.
            string program_files = "";
            string program_files_x86 = "";
            GetProgramFilesPath(out program_files, out program_files_x86);
            if (program_files_x86 == "")
            {
                if (Directory.Exists(program_files + RalnoRio_Strings.SearchJava.path_java))
                {
                    string[] _paths_list = Directory.GetDirectories(program_files + RalnoRio_Strings.SearchJava.path_java);
                    foreach (string _path in _paths_list)
                    {

                        GetJavaVerWithJavaPath(_path);
                    }
                }
            }
            else
            {
                if (Directory.Exists(program_files + RalnoRio_Strings.SearchJava.path_java))
                {
                    string[] _paths_list = Directory.GetDirectories(program_files + RalnoRio_Strings.SearchJava.path_java);
                    foreach (string _path in _paths_list)
                    {

                        GetJavaVerWithJavaPath(_path);
                    }
                }

                //32位Java搜索
                if (Directory.Exists(program_files_x86 + RalnoRio_Strings.SearchJava.path_java))
                {
                    string[] _paths_list = Directory.GetDirectories(program_files_x86 + RalnoRio_Strings.SearchJava.path_java);
                    foreach (string _path in _paths_list)
                    {

                        GetJavaVerWithJavaPath(_path);
                    }
                }
            }

            return "";
        }

        /// <summary>
        /// Only a newly added entry is returned. Null, with nothing added, means the folder was
        /// rejected, its exe is already listed, or it is a 64-bit runtime on a 32-bit system.
        /// </summary>
        public static JAVA_VER GetJavaVerWithJavaPath(string _path)
        {
            DirectoryInfo java_info = new DirectoryInfo(_path);
            string java_name = java_info.Name;
            bool _64bit = MCSysem.Is64BitSys();
            // Only folders whose name starts with the jdk marker get processed.
            if (java_name.StartsWith(RalnoRio_Strings.SearchJava.jdk, StringComparison.Ordinal))
            {
                java_name = java_name.Replace(RalnoRio_Strings.SearchJava.jdk, RalnoRio_Strings.SearchJava.jre);
                // A folder without a release file is skipped.
                if (!System.IO.File.Exists(_path + RalnoRio_Strings.SearchJava.java_release))
                    return null;
                string java_release = System.IO.File.ReadAllText(_path + RalnoRio_Strings.SearchJava.java_release);
                if (java_release == "")
                    return null;
                if (!System.IO.File.Exists(_path + RalnoRio_Strings.SearchJava.filename_java_exe))
                    return null;

                // The release text is parsed as key and value lines; a missing key comes back as
                // an empty string.
                string _ver = GetJavaReleaseStringEx(java_release, RalnoRio_Strings.SearchJava.java_version);
                string _os_arch = GetJavaReleaseStringEx(java_release, RalnoRio_Strings.SearchJava.os_arch);
                string _os_version = GetJavaReleaseStringEx(java_release, RalnoRio_Strings.SearchJava.os_version);
                string _os_name = GetJavaReleaseStringEx(java_release, RalnoRio_Strings.SearchJava.os_name);
                // The version is cut at the first minus symbol, keeping only the text before it.
                if (_ver.IndexOf(RalnoRio_Strings.SearchJava.symbol_minus) != -1)
                    _ver = _ver.Substring(0, _ver.IndexOf(RalnoRio_Strings.SearchJava.symbol_minus));

                string _show_name = "";
                bool is64 = false;
                // The 32-bit marker is tested first, so an arch string containing both markers
                // counts as 32-bit. If neither is found, is64 stays false and show_name stays
                // empty.
                if (_os_arch.ToLower().IndexOf(RalnoRio_Strings.SearchJava.x32) != -1)
                {
                    is64 = false;
                    _show_name = RalnoRio_Strings.SearchJava.java + _ver + RalnoRio_Strings.SearchJava._x32;
                }
                else if (_os_arch.ToLower().IndexOf(RalnoRio_Strings.SearchJava.x64) != -1)
                {
                    is64 = true;
                    _show_name = RalnoRio_Strings.SearchJava.java + _ver + RalnoRio_Strings.SearchJava._x64;
                }

                JAVA_VER _new_ver = new JAVA_VER { show_name = _show_name, ver = _ver, path = _path, exe = _path + RalnoRio_Strings.SearchJava.filename_java_exe, x64 = is64, os_arch = _os_arch, os_name = _os_name, os_version = _os_version };

                // The duplicate check is by exe path ignoring case, so rescanning the same folder
                // adds nothing and returns null.
                if (!CheckListContains(_new_ver))
                {
                    // Only the pairing of a 32-bit system with a 64-bit runtime is rejected;
                    // 32-bit runtimes are kept on 64-bit systems.
                    if (!((!_64bit) && is64))
                    {
                        m_java_list.Add(_new_ver);
                        return _new_ver;
                    }
                }

                return null;
            }
            return null;
        }
        /// <summary>
        /// 刷新JAVA对象
        /// </summary>
        /// <param name="_path"></param>
        /// <returns></returns>
        public static JAVA_VER UpdataJavaVerWithJavaPath(string _path)
        {
            // Builds the entry the same way as GetJavaVerWithJavaPath, but neither checks nor
            // appends to m_java_list; ReloadJavaVer collects the results. The prefix test compares
            // the first three characters of the folder name with the jdk string.
            DirectoryInfo java_info = new DirectoryInfo(_path);
            string java_name = java_info.Name;
            bool _64bit = MCSysem.Is64BitSys();
            if (java_name.Substring(0, 3) == RalnoRio_Strings.SearchJava.jdk)
            {
                java_name = java_name.Replace(RalnoRio_Strings.SearchJava.jdk, RalnoRio_Strings.SearchJava.jre);
                if (!System.IO.File.Exists(_path + RalnoRio_Strings.SearchJava.java_release))
                    return null;
                string java_release = System.IO.File.ReadAllText(_path + RalnoRio_Strings.SearchJava.java_release);
                if (java_release == "")
                    return null;
                if (!System.IO.File.Exists(_path + RalnoRio_Strings.SearchJava.filename_java_exe))
                    return null;

                string _ver = GetJavaReleaseStringEx(java_release, RalnoRio_Strings.SearchJava.java_version);
                string _os_arch = GetJavaReleaseStringEx(java_release, RalnoRio_Strings.SearchJava.os_arch);
                string _os_version = GetJavaReleaseStringEx(java_release, RalnoRio_Strings.SearchJava.os_version);
                string _os_name = GetJavaReleaseStringEx(java_release, RalnoRio_Strings.SearchJava.os_name);
                if (_ver.IndexOf(RalnoRio_Strings.SearchJava.symbol_minus) != -1)
                    _ver = _ver.Substring(0, _ver.IndexOf(RalnoRio_Strings.SearchJava.symbol_minus));

                string _show_name = "";
                bool is64 = false;
                if (_os_arch.ToLower().IndexOf(RalnoRio_Strings.SearchJava.x32) != -1)
                {
                    is64 = false;
                    _show_name = RalnoRio_Strings.SearchJava.java + _ver + RalnoRio_Strings.SearchJava._x32;
                }
                else if (_os_arch.ToLower().IndexOf(RalnoRio_Strings.SearchJava.x64) != -1)
                {
                    is64 = true;
                    _show_name = RalnoRio_Strings.SearchJava.java + _ver + RalnoRio_Strings.SearchJava._x64;
                }

                JAVA_VER _new_ver = new JAVA_VER { show_name = _show_name, ver = _ver, path = _path, exe = _path + RalnoRio_Strings.SearchJava.filename_java_exe, x64 = is64, os_arch = _os_arch, os_name = _os_name, os_version = _os_version };
                // A 64-bit runtime on a 32-bit system yields null, which ReloadJavaVer treats as a
                // dropped entry.
                if (!((!_64bit) && is64))
                    return _new_ver;
                else
                    return null;
            }
            return null;
        }
        /// <summary>
        /// Splits the text at every character of the newline symbol, then each piece at every
        /// character of the equals symbol. Only a piece with exactly two parts whose first part
        /// equals the key, case-sensitively, matches, so a value containing an equals character is
        /// never returned. The first match wins, with quote, newline and space symbols removed.
        /// Empty text, an empty key or no match returns an empty string.
        /// </summary>
        public static string GetJavaReleaseStringEx(string _str, string _key)
        {
            if (_str == "" || _key == "")
                return "";

            string[] _split_list = _str.Split(RalnoRio_Strings.SearchJava.symbol_newline.ToCharArray());
            foreach (var _item in _split_list)
            {
                string[] _split_line = _item.Split(RalnoRio_Strings.SearchJava.symbol_equals.ToCharArray());
                if (_split_line.Length == 2 && _split_line[0] == _key)
                    return _split_line[1].Replace(RalnoRio_Strings.SearchJava.symbol_quotes, "")
                        .Replace(RalnoRio_Strings.SearchJava.symbol_newline, "")
                        .Replace(RalnoRio_Strings.SearchJava.symbol_space, "");
            }
            return "";
        }
        /// <summary>
        /// Returns the first entry in list order whose ver starts with the given text, so "1.8"
        /// matches "1.8.0" but "8" does not, unlike VersionExistJArray.
        /// </summary>
        public static JAVA_VER GetJavaVer(string _ver)
        {
            foreach (JAVA_VER _item in m_java_list)
            {
                if (_item.ver.StartsWith(_ver, StringComparison.Ordinal))
                    return _item;
            }
            return null;
        }
        /// <summary>
        /// Uses an exact, case-sensitive path comparison and returns the first match in list order,
        /// else null.
        /// </summary>
        public static JAVA_VER GetJavaFromPath(string _path)
        {
            foreach (JAVA_VER _item in m_java_list)
            {
                if (_item.path == _path)
                    return _item;
            }
            return null;
        }
    }
}
