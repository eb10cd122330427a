/*
 * Queries a mod server for mod lists, then either downloads mod files straight into a game
 * client's mods folder or queues them in the shared download center. GetModList chooses its URL
 * from the client's RalnoRioId or, when that is empty, from the release part of MinecraftId, and
 * reports the outcome as a MOD_LIST state. DownloadMod and AddCenter both expand a mod's
 * "send_mods" value through GetModListFromModId, so its required mods come along. DownloadMod
 * stages each file in the GetObjectCachePath folder through DownloadBase and copies files into
 * place only if every download succeeded. Both download methods read DownloadMods.thisFrm and its
 * cancellation token source. SetWebDownloadJScriptState pushes one state record to whichever mod
 * web pages are open.
 */
using MahApps.Metro.Controls;
using RalnoRio.MCClient;
using RalnoRio.Win;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Windows;

namespace Base
{
    /// <summary>
    /// Only DownloadMod and DownloadBase are instance methods. They report progress through
    /// DownloadMods.thisFrm, so that form must be set before they run.
    /// </summary>
    class MCDownloadMod
    {

        /// <summary>
        /// 获取模组列表
        /// </summary>
        /// <returns></returns>
        public static MOD_LIST GetModList(MCGAMECLIENT _client)
        {
            // Only the MinecraftId branch fills this in.
            string version_id = ""; 

            // A non-empty RalnoRioId selects the client-specific list. Otherwise the list is
            // looked up by game version.
            if (_client.RalnoRioId != "")
            {
                //读取模组
                string http_val = MCHttpRequest.HttpGet(MCSetting.mineClientMod + _client.RalnoRioId);
                // A null or empty response is reported as HttpError without attempting to parse
                // it.
                if(string.IsNullOrEmpty(http_val))
                {
                    return new MOD_LIST()
                    {
                        json = null,
                        type = ModListStateType.HttpError
                    };
                }

                // Malformed JSON, or JSON that is not an object, makes JObject.Parse throw, and
                // this method does not catch that.
                JObject mod_list = JObject.Parse(http_val);

                if (mod_list != null)
                {
                    return new MOD_LIST()
                    {
                        json = mod_list,
                        type = ModListStateType.OK
                    };
                }
            }
            else
            {
                version_id = _client.MinecraftId;
                // Keeps only the text before the first dash. For example, "1.12.2-forge" becomes
                // "1.12.2".
                if(version_id.IndexOf("-") != -1)
                {
                    version_id = version_id.Substring(0, version_id.IndexOf("-"));
                }

                try
                {
                    // The Version object serves only as a format check. "1.12.2" parses, while a
                    // bare "1" or a snapshot name throws and yields NoVersion.
                    Version nver = new Version(version_id);
                    
                }catch (Exception ex)
                {
                    return new MOD_LIST()
                    {
                        json = null,
                        type = ModListStateType.NoVersion
                    };
                }
                
                // The trimmed version id forms the end of the request URL.
                string http_val = MCHttpRequest.HttpGet(MCSetting.versionMineClientMod + version_id);
                if(string.IsNullOrEmpty(http_val))
                {
                    return new MOD_LIST()
                    {
                        json = null,
                        type = ModListStateType.HttpError
                    };
                }

                JObject mod_list = JObject.Parse(http_val);

                if (mod_list != null)
                {
                    return new MOD_LIST()
                    {
                        json = mod_list,
                        type = ModListStateType.OK
                    };
                }
            }
           

            // This fallback is reached when neither branch returned a result.
            return new MOD_LIST()
            {
                json=null,
                type = ModListStateType.OtherError
            };
        }

        /// <summary>
        /// 获取URL参数
        /// </summary>
        /// <param name="_client"></param>
        /// <returns></returns>
        public static string GetUrlParameter(MCGAMECLIENT _client)
        {
            string mc_version = FindClientInfo.GetGameVersion(_client);
            string mineclient_id = _client.RalnoRioId;

            // The leading "&" means the result is appended to an existing query string. For
            // example, version "1.12.2" and id "7" give "&version_id=1.12.2&mc_client_id=7".
            return "&version_id=" + mc_version + "&mc_client_id=" + mineclient_id;
        }

        /// <summary>
        /// 获取对应ID的MOD列表
        /// </summary>
        /// <param name="_mod_id"></param>
        /// <returns></returns>
        public static JObject GetModListFromModId(string _mod_id)
        {
            // Returns null for an empty response. A parse failure throws to the caller.
            string http_val = MCHttpRequest.HttpGet(MCSetting.mineClientModFile + _mod_id);
            if (string.IsNullOrEmpty(http_val))
            {
                return null;
            }

            JObject mod_list = JObject.Parse(http_val);

            if (mod_list != null)
            {
                return mod_list;
            }

            return null;
        }

        /// <summary>
        /// 下载模组
        /// </summary>
        /// <returns></returns>
        public bool DownloadMod(MCGAMECLIENT _client,JObject _mod)
        {
            
            try
            {
                // All staged files go to this folder before being copied into the mods folder.
                string cachePath = GetObjectCachePath();

                DownloadMods.thisFrm.SetDownloadText("准备下载 Mod文件到缓存...");
                //创建集合储放
                ArrayList modDownlist = new ArrayList();
                // Both paths end with the last segment of the URL. A url ending in "abc.jar" gives
                // "<cache>/abc.jar" and "<MinecraftRunPath>\mods\abc.jar".
                MC_MOD_DOWNLOAD_ITEM maindown = new MC_MOD_DOWNLOAD_ITEM()
                {
                    url = _mod["url"].ToString(),
                    cache_file_path= cachePath +"/"+ System.IO.Path.GetFileName(_mod["url"].ToString()),
                    file_path = _client.MinecraftRunPath + "\\mods\\" + System.IO.Path.GetFileName(_mod["url"].ToString())
                };
                // The main mod goes into the list first, and its required mods follow.
                modDownlist.Add(maindown);

                //检查是否有强制前置
                string send_mods = EasyJson.GetString(_mod, "send_mods");
                // send_mods holds a single mod id, and every file listed under that id is added to
                // the download list.
                if(send_mods != "")
                {
                    //查找ID
                    JObject mod = GetModListFromModId(send_mods);
                    if (EasyJson.CheckJsonKey(mod, "files", JTokenType.Array))
                    {
                        foreach (JObject item in (JArray)mod["files"])
                        {
                            MC_MOD_DOWNLOAD_ITEM newitem = new MC_MOD_DOWNLOAD_ITEM()
                            {
                                url = item["url"].ToString(),
                                cache_file_path = cachePath + "/" + System.IO.Path.GetFileName(item["url"].ToString()),
                                file_path = _client.MinecraftRunPath + "\\mods\\" + System.IO.Path.GetFileName(item["url"].ToString())
                            };
                            modDownlist.Add(newitem);
                        }
                    }
                }

                DownloadMods.thisFrm.SetDownloadText("检查可用服务器...");
                int finish_num = 0;

                // The total is fixed here so it can be compared against the success count
                // afterwards.
                int all_num = modDownlist.Count;

                // Files download one after another. A failure that is not a cancellation moves on
                // to the next item, and the count mismatch later blocks the copy step.
                foreach (MC_MOD_DOWNLOAD_ITEM item in modDownlist)
                {
                    if (DownloadBase(item.url, item.cache_file_path))
                    {
                        finish_num += 1;
                    }
                    else
                    {
                        //如果按下取消
                        if (DownloadMods.m_cancel_token_source.IsCancellationRequested)
                        {
                            // Cancelling returns at once, before the copy step and without calling
                            // HideDownload.
                            return false;
                        }
                    }
                }

                // All or nothing: files are copied into the mods folder only if every download
                // succeeded.
                if(finish_num == all_num)
                {
                    foreach (MC_MOD_DOWNLOAD_ITEM item in modDownlist)
                    {
                        // Overwrites any mod file of the same name, then removes the staged copy.
                        System.IO.File.Copy(item.cache_file_path, item.file_path, true);
                        System.IO.File.Delete(item.cache_file_path);
                    }

                    //刷新主界面
                    MainWindow.thisFrm.UpdataUIModListFromThread();

                    // The main window and this client are refreshed only after the files are in
                    // place.
                    DownloadMods.thisFrm.UpdataClient();

                    DownloadMods.thisFrm.HideDownload();

                    return true;
                }

                // On partial failure, cached copies of the files that did download stay in the
                // cache folder.
                DownloadMods.thisFrm.HideDownload();

                return false;

            }catch (Exception ex)
            {
                // Any exception returns false, including a missing "url" key or a failed copy.
                // HideDownload is not called in that case.
                return false;
            }
        }

        /// <summary>
        /// 增加Mod到下载中心
        /// </summary>
        /// <param name="_client"></param>
        /// <returns></returns>
        public static bool AddCenterWithModIdNum(MCGAMECLIENT _client,string _id)
        {
            //查找ID
            JObject mod = GetModListFromModId(_id);
            // Nothing is queued when the lookup returns no "files" array.
            if (EasyJson.CheckJsonKey(mod, "files", JTokenType.Array))
            {
                foreach (JObject item in (JArray)mod["files"])
                {
                    // Only the first entry in "files" is queued. The method returns right after
                    // it, and an empty array falls through to false.
                    AddCenter(_client,item);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 增加mod进入download中心
        /// </summary>
        /// <param name="_client"></param>
        /// <param name="_mod"></param>
        /// <returns></returns>
        public static bool AddCenter(MCGAMECLIENT _client, JObject _mod)
        {

            // Any exception, such as a missing key read through the indexer, is turned into a
            // false return.
            try
            {
                string cachePath = GetObjectCachePath();

                // showName joins name, gameVersions and webSite with dashes. The main mod's url,
                // gameVersions, webSite and id are read with the indexer, so a missing key throws.
                // The target folder is MinecraftModPath, not the MinecraftRunPath\mods folder used
                // by DownloadMod.
                UIThread.MAIN_DOWNLOAD_ITEM maindown = new UIThread.MAIN_DOWNLOAD_ITEM()
                {
                    type= UIThread.DownloadType.Mod,
                    showName = EasyJson.GetString(_mod, "name") + "-" + _mod["gameVersions"].ToString() + "-" + _mod["webSite"].ToString(),
                    url = _mod["url"].ToString(),
                    cachePath = cachePath + "/" + System.IO.Path.GetFileName(_mod["url"].ToString()),
                    usePath = _client.MinecraftModPath + "/" + System.IO.Path.GetFileName(_mod["url"].ToString()),
                    id = _mod["id"].ToObject<int>(),
                    game = _client
                };
                

                // The main mod is queued before its dependencies are looked up. If that lookup
                // throws, the main mod stays queued even though the method returns false.
                UIThread.MainUIDownload.AddDownloadItem(maindown);

                //检查是否有强制前置
                string send_mods = EasyJson.GetString(_mod, "send_mods");
                if (send_mods != "")
                {
                    //查找ID
                    JObject mod = GetModListFromModId(send_mods);
                    if (EasyJson.CheckJsonKey(mod, "files", JTokenType.Array))
                    {
                        foreach (JObject item in (JArray)mod["files"])
                        {
                            // Display fields here use EasyJson.GetString, but url and id still go
                            // through the indexer.
                            maindown = new UIThread.MAIN_DOWNLOAD_ITEM()
                            {
                                type = UIThread.DownloadType.Mod,
                                showName = EasyJson.GetString(item, "name") + "-" + EasyJson.GetString(item, "gameVersions") + "-" + EasyJson.GetString(item, "webSite"),
                                url = item["url"].ToString(),
                                cachePath = cachePath + "/" + System.IO.Path.GetFileName(EasyJson.GetString(item, "url")),
                                usePath = _client.MinecraftModPath + "/" + System.IO.Path.GetFileName(EasyJson.GetString(item, "url")),
                                id = item["id"].ToObject<int>(),
                                game = _client
                            };


                            UIThread.MainUIDownload.AddDownloadItem(maindown);
                        }
                    }
                }
                // True means the items were queued, not that they were downloaded.
                return true;

            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// 设置JS脚本中的状态
        /// </summary>
        /// <param name="_state"></param>
        public static void SetWebDownloadJScriptState(WebDownloadJScriptState _state,int _id,string _progress = "")
        {
            // If _state matches none of the three branches, je stays empty and an empty object is
            // sent.
            JObject je = new JObject();

            // The "text" value is shown by the page. Download passes _progress through as that
            // text.
            if (_state == WebDownloadJScriptState.Complete)
            {
                je["id"] = _id;
                je["state"] = "complete";
                je["text"] = "已完成";
            }
            else if (_state == WebDownloadJScriptState.Nomal)
            {
                je["id"] = _id;
                je["state"] = "normal";
                je["text"] = "安装";
            }
            else if (_state == WebDownloadJScriptState.Download)
            {
                je["id"] = _id;
                je["state"] = "download";
                je["text"] = _progress;
            }

            // The page's light_download function receives an array serialized to a string, for
            // example [{"id":5,"state":"download","text":"42%"}].
            JArray jarr = new JArray();
            jarr.Add(je);

            //设置正在安装中的MOD
            if(WinDownloadModWeb.thisFrm != null)
            {
                //防止因为异常崩溃
                UIThread.MainUIThread.RunOnUIThread(() =>
                {
                    try
                    {
                        // These checks repeat inside the delegate because the form may close
                        // between scheduling and running. Any exception there is swallowed.
                        if (WinDownloadModWeb.thisFrm != null && WinDownloadModWeb.thisFrm.webBrowser != null && !WinDownloadModWeb.thisFrm.webBrowser.IsDisposed)
                        {
                            // Calls a script function in the loaded page, passing the JSON string
                            // as its only argument.
                            WinDownloadModWeb.thisFrm.webBrowser.Document.InvokeScript("light_download",new object[]{ jarr.ToString() });
                        }

                    }catch(Exception ex)
                    {
                        //防止关闭时候出现异常
                    }
                });
            }
            // The outer try covers failures in scheduling the delegate itself.
            try
            {
                //防止因为异常崩溃
                UIThread.MainUIThread.RunOnUIThread(()=> 
                {
                    try
                    {
                        if (WinDialogIEBrowser.thisFrm != null && WinDialogIEBrowser.thisFrm.webBrowser != null && !WinDialogIEBrowser.thisFrm.webBrowser.IsDisposed)
                        {
                            // The dialog browser is updated only when it is in Mod mode.
                            if (WinDialogIEBrowser.thisFrm.m_mode == WinDialogIEBrowser.DialogMode.Mod)
                            {
                                WinDialogIEBrowser.thisFrm.webBrowser.Document.InvokeScript("light_download", new object[] { jarr.ToString() });
                            }
                        }

                    }catch(Exception ex)
                    {
                        //防止关闭时候出现异常
                    }
                    
                });
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// 下载
        /// </summary>
        /// <param name="_url"></param>
        /// <param name="_save_path"></param>
        /// <returns></returns>
        public bool DownloadBase(string _url, string _save_path)
        {
            try
            {
                // The request is synchronous and blocks the calling thread until the response
                // headers arrive.
                WebResponse webRespon = WebRequest.Create(_url).GetResponse();
                #region 如果目标网站不存在（主要用于批量下载），跳过下一个下载

                if (!webRespon.ContentType.ToLower().StartsWith("text/"))
                {
                    // ContentLength is -1 when the server sends no length. In that case the
                    // SourceFileLong > 0 check below suppresses progress updates.
                    long SourceFileLong = webRespon.ContentLength;

                    //文件大小
                    long SourceFileLongDownSize = 0;
                    int PercentSize = 0;
                    int NowPec = 0;

                    // A 50 KiB read buffer.
                    byte[] buffer = new byte[1024 * 50];

                    // File.Create overwrites any existing cached file with this name.
                    Stream outStream = File.Create(_save_path);
                    Stream inStream = webRespon.GetResponseStream();

                    try
                    {
                        int l;
                        do
                        {
                            l = inStream.Read(buffer, 0, buffer.Length);
                            if (l > 0)
                            {
                                outStream.Write(buffer, 0, l);

                                SourceFileLongDownSize += l;

  
                                    //如果按下取消
                                    if (DownloadMods.m_cancel_token_source.IsCancellationRequested)
                                    {
                                        // The finally block still closes both streams, but the
                                        // partly written file stays on disk.
                                        return false;
                                    }

                                    // Converts bytes read into a whole percentage. For example,
                                    // 256000 of 512000 bytes gives 50.
                                    PercentSize = (int)(((double)SourceFileLongDownSize / (double)SourceFileLong) * 100);

                                    // The UI is updated only when the integer percentage changes,
                                    // so there are at most about 101 calls per file.
                                    if (SourceFileLong > 0 && PercentSize != NowPec)
                                    {
                                        NowPec = PercentSize;

                                        DownloadMods.thisFrm.ShowDownload(NowPec);
                                    }

                            }

                        } while (l > 0);
                    }
                    catch (Exception ex) {
                        // A read or write error mid-transfer returns false after the streams are
                        // closed.
                        return false;
                    }
                    finally
                    {
                        outStream.Close();
                        inStream.Close();
                    }
                }
                else
                {
                    webRespon.Close();
                    return false;
                }
                #endregion

            }
            catch (Exception ex)
            {
                // Covers request creation, connection failures and a null content type.
                return false;
            }

            // Reached after a non-text response has been fully copied to _save_path.
            return true;
        }

        /// <summary>
        /// 获取下载储存目录
        /// </summary>
        /// <returns></returns>
        public static string GetObjectCachePath()
        {
            // The folder is relative to the process's current working directory.
            string cachePath = MCDirectory.CheckAndCreateDirectory(Directory.GetCurrentDirectory() + "/DownCache");

            // Makes sure the folder exists even if the helper did not create it.
            if (!Directory.Exists(cachePath))
            {
                Directory.CreateDirectory(cachePath);
            }

            return cachePath;
        }
    }
}
