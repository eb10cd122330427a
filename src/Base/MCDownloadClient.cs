/*
 * Fetches client and resource-pack catalogs as JSON from the server, queues client downloads in
 * the main download list, and streams single files to disk. AddCenter handles a chosen catalog
 * entry: it queues the client archive in the temp cache directory, then offers a matching resource
 * pack through AskResPackDownload, IsResPackageInClientZip and GetVersionRespackJson. DownloadBase
 * does the transfer itself, reports progress in whole percents and polls the download window's
 * shared cancellation token. SetWebDownloadJScriptState and SearchNewClientSelect send state back
 * to the web download page and to the launch prompt on the UI thread.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Windows.Forms;

using RalnoRio.Win;
using UIThread;

namespace Base
{
    class MCDownloadClient : MCDownloadAPI
    {
        public WebClient m_down = new WebClient();

        public static ArrayList m_client = new ArrayList();

        /// <summary>
        /// 构造函数
        /// </summary>
        public MCDownloadClient()
        {
            // Adds every new instance to the static m_client list, which then holds a reference to
            // it.
            m_client.Add(this);
        }

        /// <summary>
        /// 析构函数
        /// </summary>
        ~MCDownloadClient()
        {
        }

        /// <summary>
        /// 获得服务器Client列表
        /// </summary>
        /// <returns>json对象</returns>
        public static JObject GetClientList()
        {
            // An empty or null response gives null. A body that is not valid JSON makes
            // JObject.Parse throw, and this method does not catch it.
            string retString = MCHttpRequest.HttpGet(MCAPI._JSON_CLIENT_LIST.ToString(), "");
            if (string.IsNullOrEmpty(retString))
                return null;
            JObject jobj = JObject.Parse(retString);
            if (null != jobj)
                return jobj;
            return null;
        }

        /// <summary>
        /// 获得服务器资源库列表
        /// </summary>
        /// <returns>json对象</returns>
        public static JObject GetRespackList()
        {
            // Works the same way as GetClientList, and GetVersionRespackJson reads the pack array
            // from this result.
            string retString = MCHttpRequest.HttpGet(MCAPI._JSON_RESPACK_LIST.ToString(), "");
            if (string.IsNullOrEmpty(retString))
                return null;
            JObject jobj = JObject.Parse(retString);
            if (null != jobj)
                return jobj;
            return null;
        }

        public static bool AddCenter(JObject _json)
        {
            try
            {
                // The cache path is the temp folder under the current directory, which
                // GetObjectCachePath creates if it is missing.
                string path = GetObjectCachePath();
                // The cache file takes the last segment of the URL, so a URL ending in /client.zip
                // is cached as <cwd>\temp\client.zip. A missing name, url or id key throws, and
                // the method returns false.
                MainUIDownload.AddDownloadItem(new MAIN_DOWNLOAD_ITEM()
                {
                    type = DownloadType.GameClient,
                    showName = _json[MCAPI._JSON_KEY_NAME].ToString(),
                    url = _json[MCAPI._JSON_KEY_URL].ToString(),
                    cachePath = path + "\\" + System.IO.Path.GetFileName(_json[MCAPI._JSON_KEY_URL].ToString()),
                    id = _json[MCAPI._JSON_KEY_ID].ToObject<int>(),
                }) ;

                // This runs after the client is queued. If the resource-pack step throws, the
                // method returns false even though the client item is already in the list.
                AskResPackDownload(path, _json);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 修改WEB下载JS界面的项目状态
        /// </summary>
        public static void SetWebDownloadJScriptState(WebDownloadJScriptState _state, int _id, string _progress = "")
        {
            // The page script receives a one-element JSON array of {id, state, progress}. The
            // state texts mean downloaded, not downloaded and downloading, and only Downloading
            // passes the caller's progress markup through. Any other state sends an empty object.
            JArray jarr = new JArray();
            JObject jobj = new JObject();
            if (_state == WebDownloadJScriptState.Complete)
            {
                jobj["id"] = _id;
                jobj["state"] = "已下载";
                jobj["progress"] = @"<center><img valign=""middle"" src=""Images/xuanzhong.png"" /></center>";
            }
            else if (_state == WebDownloadJScriptState.Nomal)
            {
                jobj["id"] = _id;
                jobj["state"] = "未下载";
                jobj["progress"] = @"<center><img valign=""middle"" src=""Images/icon_xiazai_x.png"" /></center>";
            }
            else if (_state == WebDownloadJScriptState.Downloading)
            {
                jobj["id"] = _id;
                jobj["state"] = "下载中";
                jobj["progress"] = _progress;
            }
            jarr.Add(jobj);
            // The script call is skipped when the form is not open and otherwise runs on the UI
            // thread. A disposed browser is skipped, and script errors are swallowed.
            if (WinDownloadClientWeb.thisFrm != null)
                MainUIThread.RunOnUIThread(() => {
                    try
                    {
                        if (WinDownloadClientWeb.thisFrm.webBrowser != null && WinDownloadClientWeb.thisFrm.webBrowser.IsDisposed == false)
                            WinDownloadClientWeb.thisFrm.webBrowser.Document.InvokeScript("SetWebDownloadJScriptState", new object[] { jarr.ToString() });
                    }
                    catch (Exception)
                    {

                    }
                });
        }

        /// <summary>
        /// 游戏版本下载完成弹出，的游戏启动框
        /// </summary>
        public static void SearchNewClientSelect(string _show_name)
        {
            SearchGame tSearchGame = new SearchGame();
            // Rescans the working directory for installed clients and refreshes the client list
            // before deciding.
            MCGAMECLIENT[] ret = tSearchGame.GetGameClientFromPath(Directory.GetCurrentDirectory());
            RalnoRio.Win.DownloadClient.UpdataClient();
            // The client is selected and the launch prompt shown only when exactly one client is
            // found, so zero or several clients show nothing.
            if (1 == ret.Length)
            {
                RalnoRio.Win.DownloadClient.SelectClient(ret[0]);
                MainUIThread.RunOnUIThread(() => {
                    WinPopMsgRunGame.Load(_show_name + ": 已经安装成功,立即启动吗?", ret[0]);
                });
            }
        }

        /// <summary>
        /// 询问用户是否下载对应的资源库,如果下载则创建一个下载列表
        /// </summary>
        public static void AskResPackDownload(string _save_path, JObject _client)
        {
            // Asks only when the check returns 0. A result of 1 means the pack is already present,
            // and -1 (an unknown or unparseable version) skips the question.
            if (0 == IsResPackageInClientZip(_client))
            {
                // message_ret is set inside the UI-thread callback and read just after, so the
                // branch below relies on RunOnUIThread having shown the dialog before it returns.
                DialogResult message_ret = DialogResult.None;
                MainUIThread.RunOnUIThread(() => {
                    message_ret = MessageBox.Show("下载的客户端中没有资源库\r\n想要下载对应资源库吗?", "资源询问", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                });
                if (DialogResult.Yes == message_ret)
                {
                    // The pack item reuses the client's id and the client's name plus a suffix
                    // that marks it as resources. If no pack matches the version, nothing is
                    // queued.
                    JObject jobj = GetVersionRespackJson(_client);
                    if (null != jobj)
                    {
                        MainUIDownload.AddDownloadItem(new MAIN_DOWNLOAD_ITEM()
                        {
                            type = DownloadType.GameClient,
                            showName = _client[MCAPI._JSON_KEY_NAME].ToString()+"<资源>",
                            url = jobj[MCAPI._JSON_KEY_URL].ToString(),
                            cachePath = _save_path + "\\" + System.IO.Path.GetFileName(jobj[MCAPI._JSON_KEY_URL].ToString()),
                            id = _client[MCAPI._JSON_KEY_ID].ToObject<int>(),
                        });
                    }
                }
            }
        }

        private void Down_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Sends the WebClient percentage to the same progress display that DownloadBase uses.
            RalnoRio.Win.DownloadClient.ShowDownload(e.ProgressPercentage);
        }

        /// <summary>
        /// 检查客户端是否把对应的资源库包含在了客户端中
        /// </summary>
        private static int IsResPackageInClientZip(JObject _json)
        {
            try
            {
                // Returns -1 for an empty version. Through the catch it also returns -1 for a
                // string that System.Version cannot parse, such as one with a single component
                // like "1".
                string client_version = EasyJson.GetString(_json, "version");
                if (client_version == "")
                    return -1;
                Version verMin = new Version(MCDownloadAPI.SOUCE_INSIDE_RESPACK_VERSION);
                Version verClient = new Version(client_version);
                string resDir = Directory.GetCurrentDirectory() + @"\temp\res";
                // Clients at or below the SOUCE_INSIDE_RESPACK_VERSION threshold are checked for
                // materials or sounds, and newer ones for textures. More than 64 files in the
                // checked folder counts as the pack being present: 65 files returns 1, and exactly
                // 64 returns 0.
                if (verClient.CompareTo(verMin) <= 0)
                {
                    if (MCFile.GetDirectoryFileCount(resDir + @"\materials") > 64 ||
                        MCFile.GetDirectoryFileCount(resDir + @"\sounds") > 64)
                        return 1;
                    return 0;
                }
                else
                {
                    if (MCFile.GetDirectoryFileCount(resDir + @"\textures") > 64)
                        return 1;
                    return 0;
                }
            }
            catch (Exception)
            {
                return -1;
            }
        }

        public static JObject GetVersionRespackJson(JObject _json)
        {
            JObject jarrRespack = GetRespackList();
            // Returns the first pack whose version string exactly equals the client's, so "1.2"
            // and "1.2.0" do not match. It returns null when the list fails the array check or
            // nothing matches.
            if (EasyJson.CheckJsonKey(jarrRespack, MCAPI._JSON_KEY_SPACK, JTokenType.Array))
                foreach (JObject jobj_one in (JArray)jarrRespack[MCAPI._JSON_KEY_SPACK])
                    if (_json["version"].ToString() == jobj_one["version"].ToString())
                        return jobj_one;
            return null;
        }

        /// <summary>
        /// 下载文件
        /// </summary>
        /// <returns></returns>
        public bool DownloadBase(string _url, string _save_path)
        {
            // 读取服务器返回信息
            WebResponse response = null;
            try
            {
                response = ((HttpWebRequest)WebRequest.Create(_url)).GetResponse();
                // A text content type is treated as an error or web page rather than a file, and
                // the method returns false before any output file is created.
                if (!response.ContentType.ToLower().StartsWith("text/")) // 简易辨认是否为文件
                {
                    long SumLength = response.ContentLength; //客户端文件的长度
                    long down_length = 0;
                    int NowValue = 0;
                    // 客户端开始接收数据
                    byte[] read_buffer = new byte[51200];

                    // File.Create truncates any file already at this path.
                    Stream SaveFileStream = File.Create(_save_path);
                    Stream ResponseStream = response.GetResponseStream();
                    try
                    {
                        int read_count = 0;
                        do
                        {
                            read_count = ResponseStream.Read(read_buffer,
                                0, read_buffer.Length);
                            if (read_count > 0)
                            {
                                SaveFileStream.Write(read_buffer, 0, read_count);
                                down_length += read_count;

                                // Cancellation is checked after each chunk is written, so a
                                // cancelled download leaves a partial file on disk. The finally
                                // block still closes both streams.
                                if (RalnoRio.Win.DownloadClient.m_cancel_token_source.IsCancellationRequested == true)
                                {
                                    return false;
                                }

                                // The progress display is updated only when the whole percent
                                // changes; for example, 51200 of 1024000 bytes is 5. With no
                                // content length, SumLength is -1 and no progress is shown.
                                if (SumLength > 0 && (int)((double)down_length / SumLength * 100) != NowValue)
                                {
                                    NowValue = (int)((double)down_length / SumLength * 100);
                                    RalnoRio.Win.DownloadClient.ShowDownload(NowValue);
                                }
                            }
                        } while (read_count > 0); //判断是否下载完毕
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                    finally
                    {
                        SaveFileStream.Close();
                        ResponseStream.Close();
                    }
                }
                else
                {
                    return false;
                }

                // Returns true only after the stream reports end of data. Any exception returns
                // false, including one from an HTTP error status thrown by GetResponse.
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                // The response is closed on every exit path, including the early returns inside
                // the read loop.
                if (response != null)
                    response.Close();
            }
        }

        /// <summary>
        /// 获得缓存目录
        /// </summary>
        /// <returns></returns>
        public static string GetObjectCachePath()
        {
            // Resolves <current directory>\temp, and the existence check below creates the folder
            // if the helper has not.
            string path = MCDirectory.CheckAndCreateDirectory(System.IO.Directory.GetCurrentDirectory() + "\\temp");
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }
    }
}
