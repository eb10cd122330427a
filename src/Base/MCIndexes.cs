/*
 * Reads a game client's asset index JSON and turns each entry that has a hash into an MCOBJECT.
 * Each MCOBJECT records where the hashed object lives under assets\objects and where the named
 * legacy copy goes. The list is then handed to MCAssets.CheckAndDownloadMCObject. CheckClientIndex
 * takes every entry, while CheckClientIndexLang takes only names containing ".lang" or ".json".
 * When the index file is missing, DownIndexJson fetches it, trying two servers in turn, and the
 * check calls itself again. IsInsideFolder skips entries whose computed paths resolve outside
 * their folders.
 */
using MahApps.Metro.Controls;
using RalnoRio.Win;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace Base
{
    class MCIndexes : MCDownloadAPI
    {
        /// <summary>
        /// 检查客户端下载口令
        /// </summary>
        /// <param name="_game"></param>
        /// <returns></returns>
        public bool CheckClientIndex(MCGAMECLIENT _game)
        {
            //显示检查资源
            WinRunGame.ShowText("检查客户端资源....");

            // Index files are read from assets\indexes, and hashed objects are stored under
            // assets\objects.
            string checkPath = _game.MinecraftPath + "\\assets\\indexes";             //检查目录
            string downPath = _game.MinecraftPath + "\\assets\\objects";     //下载目录

            string indexJsonFile = "";
            //是否旧版
            bool isLegacy = false;
            // An empty MinecraftAssets means the legacy index and legacy layout. Otherwise the
            // index is named after the asset id, so "1.12" gives "1.12.json".
            if (string.IsNullOrEmpty(_game.MinecraftAssets))
            {
                indexJsonFile = "legacy.json";
                isLegacy = true;
            }
            else
            {
                indexJsonFile = _game.MinecraftAssets + ".json";
                isLegacy = false;
            }

            string jsonPath = checkPath + "\\" + indexJsonFile;

            //判断json是否存在
            if (File.Exists(jsonPath))
            {

                //读取Json文件

                JObject jobj = EasyJson.GetJson(jsonPath);

                // The index must contain an "objects" object. Otherwise this cast or the loop
                // below throws, and nothing here catches it.
                JObject objectsObj = (JObject)jobj["objects"];

                ArrayList allObjectMCOBJECT_LIST = new ArrayList();

                foreach (KeyValuePair<string, JToken> key in objectsObj)
                {
                    string file_name = key.Key.ToString();

                    // Entries without a "hash" property are skipped.
                    if (((JObject)objectsObj[file_name]).Property("hash") != null)
                    {
                        string hash = objectsObj[file_name]["hash"].ToString();
                        // The first two characters of the hash name the subfolder. A hash starting
                        // with "3f" is stored at objects\3f\<hash>.
                        string header = hash.Substring(0, 2);

                        string fullName = downPath + "\\" + header + "\\" + hash;
                        // The legacy named path turns forward slashes into backslashes.
                        // "minecraft/sounds/a.ogg" becomes
                        // "<MinecraftPath><MinecraftAssetsPath>\minecraft\sounds\a.ogg".
                        string oldFullName = _game.MinecraftPath + _game.MinecraftAssetsPath + "\\" + file_name.Replace("/", @"\");

                        // Both paths must stay inside their folders. An entry whose name or hash
                        // climbs out with ".." is skipped, not added.
                        if (!IsInsideFolder(downPath, fullName) || !IsInsideFolder(_game.MinecraftPath + _game.MinecraftAssetsPath, oldFullName))
                        {
                            continue;
                        }

                        //创建对象
                        MCOBJECT objInfo = new MCOBJECT()
                        {
                            old_full_name = oldFullName,
                            is_old_version = isLegacy,
                            file_name = file_name,
                            full_name = fullName,
                            hash = hash,
                            hash_id = header,
                            objects_path_sub = header + "\\" + hash,
                            objects_path = downPath,
                            size = Convert.ToInt32(objectsObj[file_name]["size"].ToString())
                        };

                        //添加信息
                        allObjectMCOBJECT_LIST.Add(objInfo);
                    }

                }

                //如果有文件就下载
                if (allObjectMCOBJECT_LIST.Count > 0)
                {
                    //检查下载文件
                    MCAssets assets = new MCAssets(_game);
                    // The downloader runs only when at least one entry survived the filters.
                    assets.CheckAndDownloadMCObject(allObjectMCOBJECT_LIST);
                }

                // Returns true once the index has been read, whatever the download step did.
                return true;

            }
            else //不存在index文件
            {
                // Downloads the missing index to jsonPath, then runs the check again so the
                // file-exists branch reads it.
                if (DownIndexJson(_game.MinecraftAssets, jsonPath))
                {
                    return CheckClientIndex(_game);
                }
            }

            // Reached only when the index was missing and could not be downloaded.
            return false;
        }


        /// <summary>
        /// 检查客户端下载口令
        /// </summary>
        /// <param name="_game"></param>
        /// <returns></returns>
        public bool CheckClientIndexLang(MCGAMECLIENT _game)
        {

            //显示检查资源
            WinRunGame.ShowText("检查客户端资源....");

            string checkPath = _game.MinecraftPath + "\\assets\\indexes";             //检查目录
            string downPath = _game.MinecraftPath + "\\assets\\objects";     //下载目录

            string indexJsonFile = "";

            //是否旧版
            bool isLegacy = false;
            if (string.IsNullOrEmpty(_game.MinecraftAssets))
            {
                indexJsonFile = "legacy.json";
                isLegacy = true;
            }
            else
            {
                indexJsonFile = _game.MinecraftAssets + ".json";
                isLegacy = false;
            }

            string jsonPath = checkPath + "\\" + indexJsonFile;

            //判断json是否存在
            if (File.Exists(jsonPath))
            {
                //读取Json文件

                JObject jobj = EasyJson.GetJson(jsonPath);

                JObject objectsObj = (JObject)jobj["objects"];

                ArrayList allObjectMCOBJECT_LIST = new ArrayList();

                foreach (KeyValuePair<string, JToken> key in objectsObj)
                {
                    string file_name = key.Key.ToString();

                    if (((JObject)objectsObj[file_name]).Property("hash") != null)
                    {

                        // This is a substring test, so "minecraft/lang/en_us.json" is kept and an
                        // ".ogg" sound is not. Unlike CheckClientIndex, this method leaves
                        // objects_path_sub unset.
                        if (file_name.IndexOf(".lang") != -1 || file_name.IndexOf(".json") != -1)
                        {

                            string hash = objectsObj[file_name]["hash"].ToString();
                            string header = hash.Substring(0, 2);

                            string fullName = downPath + "\\" + header + "\\" + hash;
                            string oldFullName = _game.MinecraftPath + _game.MinecraftAssetsPath + "\\" + file_name.Replace("/", @"\");

                            // Applies the same folder-containment check as CheckClientIndex.
                            if (!IsInsideFolder(downPath, fullName) || !IsInsideFolder(_game.MinecraftPath + _game.MinecraftAssetsPath, oldFullName))
                            {
                                continue;
                            }

                            //创建对象
                            MCOBJECT objInfo = new MCOBJECT()
                            {
                                old_full_name = oldFullName,
                                is_old_version = isLegacy,
                                file_name = file_name,
                                full_name = fullName,
                                hash = hash,
                                hash_id = header,
                                objects_path = downPath,
                                size = Convert.ToInt32(objectsObj[file_name]["size"].ToString())
                            };

                            //添加信息
                            allObjectMCOBJECT_LIST.Add(objInfo);
                        }
                    }

                }

                //如果有文件就下载
                if (allObjectMCOBJECT_LIST.Count > 0)
                {
                    //检查下载文件
                    MCAssets assets = new MCAssets(_game);
                    assets.CheckAndDownloadMCObject(allObjectMCOBJECT_LIST);
                }

                return true;

            }
            else //不存在index文件
            {
                // Same download-then-retry step as CheckClientIndex, recursing into this filtered
                // variant.
                if (DownIndexJson(_game.MinecraftAssets, jsonPath))
                {
                    return CheckClientIndexLang(_game);
                }
            }

            return false;
        }


        /// <summary>
        /// 下载Json
        /// </summary>
        /// <returns></returns>
        public bool DownIndexJson(string _assets, string _index_file)
        {
            // Builds the file name by the same rule the callers use, so _assets must be the value
            // that produced _index_file.
            string indexJsonFile = "";

            if (string.IsNullOrEmpty(_assets))
            {
                indexJsonFile = "legacy.json";
            }
            else
            {
                indexJsonFile = _assets + ".json";
            }

            string assetUrlInfo0 = MCSetting.mineClientAssetsInfo0 + indexJsonFile;

            string assetUrlInfo1 = MCSetting.mineClientAssetsInfo1 + indexJsonFile;

            // A working-directory folder that DownloadAndMove receives as the cache location.
            string cachePath = Directory.GetCurrentDirectory() + "\\DownJson";

            string fileCachePath = cachePath + "\\" + indexJsonFile;

            if (!Directory.Exists(cachePath))
            {
                Directory.CreateDirectory(cachePath);
            }

            //从服务器0下载所需2个文件
            if (!DownloadAndMove(assetUrlInfo0, fileCachePath, _index_file))
            {
                //从服务器1下载所需2个文件
                if (!DownloadAndMove(assetUrlInfo1, fileCachePath, _index_file))
                {
                    return false;
                }
            }
            return true;

        }

        /// <summary>
        /// 判断路径是否位于指定目录之内
        /// </summary>
        private static bool IsInsideFolder(string _base, string _path)
        {
            try
            {
                // An empty base falls back to the current directory. GetFullPath resolves "..", so
                // "C:\g\objects\..\x" becomes "C:\g\x".
                string basePath = string.IsNullOrEmpty(_base) ? Directory.GetCurrentDirectory() : Path.GetFullPath(_base);
                // The trailing separator stops a sibling folder from matching. With base
                // "C:\g\objects", the path "C:\g\objectsX\f" does not start with "C:\g\objects\".
                basePath = basePath.TrimEnd('\\', '/') + "\\";
                string fullPath = Path.GetFullPath(_path);
                // The comparison ignores case, matching how Windows compares paths.
                return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                // Invalid path characters or other resolution errors count as outside, so the
                // entry is skipped.
                return false;
            }
        }

    }
}
