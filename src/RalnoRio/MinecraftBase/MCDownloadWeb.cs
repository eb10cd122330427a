/*
 * Routes web resource links to a download path by the gameID value in their query string. The key
 * is read as gameID, and if that comes back empty it is read again as gameid. Mod and client links
 * fetch JSON through GetResourceJsonData. They pass its data object to MCDownloadMod or
 * MCDownloadClient only when status is 0. Map links and mod info links open a window instead. The
 * entry points return false for unrecognised IDs and true otherwise, whether or not the fetch
 * succeeded.
 */
using Base;
using RalnoRio.Win;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using UIThread;

namespace RalnoRio.MinecraftBase
{
    public class DOWNLOAD_WEB_RET
    {
        public string cancel { get; set; }
    }

    /// <summary>
    /// Carries a web download request: its kind, its URL and the game client it targets.
    /// </summary>
    public class DOWNLOAD_WEB_ITEM
    {
        public DownloadWebType type { get; set; }
        public string url { get; set; }  //下载地址
        public MCGAMECLIENT game { get; set; }
    }

    class MCDownloadWeb
    {
        /// <summary>
        /// Without a game client only two IDs are handled. An empty ID, meaning the link has no
        /// gameID, starts the map or save flow, and "6" queues a client. A link with gameID=432
        /// therefore returns false here.
        /// </summary>
        public static bool DownloadWeb(string _url)
        {
            string strResourceGid = MCHttpRequest.GetUrlKey(_url, "gameID") == "" ? MCHttpRequest.GetUrlKey(_url, "gameid") : MCHttpRequest.GetUrlKey(_url, "gameID");
            switch (strResourceGid)
            {
                case  ""://地图兼容性存档
                    return DownloadWebResource(_url);
                case "6"://客户端
                    return DownloadWebClient(_url);
                default:
                    break;
            }
            return false;
        }

        /// <summary>
        /// Accepts mod links (432) only, so a 432_info link returns false here instead of opening
        /// an info page.
        /// </summary>
        public static bool DownloadWebModFromDialog(string _url, MCGAMECLIENT _game) {
            string strResourceGid = MCHttpRequest.GetUrlKey(_url, "gameID") == "" ? MCHttpRequest.GetUrlKey(_url, "gameid") : MCHttpRequest.GetUrlKey(_url, "gameID");
            if (strResourceGid == "432"/*Mod*/)
                return DownloadWebMod(_game,_url);
            return false;
        }

        public static bool DownloadWeb(string _url, MCGAMECLIENT _game)
        {
            string strResourceGid = MCHttpRequest.GetUrlKey(_url, "gameID") == "" ? MCHttpRequest.GetUrlKey(_url, "gameid") : MCHttpRequest.GetUrlKey(_url, "gameID");
            switch (strResourceGid)
            {
                case "432"://mod
                    return DownloadWebMod(_game, _url);
                case "432_info"://mod 内置下载簿
                    return OpenModInfo(_url, _game);
                default:
                    break;
            }
            return false;
        }

        public static bool OpenModInfo(string _url, MCGAMECLIENT _game)
        {
            WinDialogIEBrowser.Load(WinDialogIEBrowser.DialogMode.Mod, _url, _game);
            return true;
        }

        public static bool DownloadWebClient(string _url)
        {

            JObject jObject = GetResourceJsonData(_url);

            // A failed fetch or a status other than 0 is skipped without notice, and the method
            // still reports true.
            if (jObject != null && jObject["status"].ToObject<int>() == 0)
            {
                MCDownloadClient.AddCenter((JObject)jObject["data"]);
            }

            return true;
        }

        public static bool DownloadWebMod(MCGAMECLIENT _game , string _url)
        {

            JObject jObject = GetResourceJsonData(_url);

            if (jObject != null && jObject["status"].ToObject<int>() == 0)
            {
                MCDownloadMod.AddCenter(_game,(JObject)jObject["data"]);
            }

            return true;
        }

        /// <summary>
        /// Returns the parsed response or null. An empty body gives null, and any request or parse
        /// exception is caught and also gives null.
        /// </summary>
        public static JObject GetResourceJsonData(string _url)
        {
            try
            {
                string strResponse = MCHttpRequest.HttpGet(_url, "");
                if (!string.IsNullOrEmpty(strResponse))
                {
                    //解析 JSON字符串
                    JObject objJson = JObject.Parse(strResponse);
                    if (objJson != null)
                    {
                        //解析 资源信息
                        return objJson;
                    }
                }

                return null;
            }catch(Exception){
                return null;
            }
        }

        public static bool DownloadWebResource(string _url)
        {

            string strWebPageFile = _url.Split('?')[0];
            string objCacheMapFile = GetObjectCachePath() + @"\" + Path.GetFileName(strWebPageFile);

            // Passes the full URL, query string included, to WinSelectClient.Load and reports true
            // once that call returns.
            WinSelectClient.Load(_url);

            return true;
        }

        /// <summary>
        /// Forwards the progress value unchanged to the main download UI and always returns true.
        /// </summary>
        public static bool DownloadCallBack(int _proportion)
        {
            MainUIDownload.SetProgress(_proportion);
            return true;
        }

        /// <summary>
        /// Returns the web_cache folder under the working directory and creates it if the path
        /// returned by CheckAndCreateDirectory does not exist yet.
        /// </summary>
        public static string GetObjectCachePath()
        {
            //获取缓存路径
            string objCachePath = MCDirectory.CheckAndCreateDirectory(Directory.GetCurrentDirectory() + @"\web_cache");
            //缓存目录是否存在，如果不存在创建默认缓存目录
            if (!Directory.Exists(objCachePath)) { Directory.CreateDirectory(objCachePath); }

            return objCachePath;
        }
    }
}
