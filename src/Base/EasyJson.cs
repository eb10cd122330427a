using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace Base
{
    /// <summary>
    /// JSON 读取帮助和客户端列表的键
    /// </summary>
    public static class EasyJson
    {
        public const string jPathSeparator = "/";
        public const string jNotDownload = "未下载";
        public const string jclientlist = "client_list";
        public const string jmcdirectory = "mc_game_directory";
        public const string jid = "id";
        public const string jclient_exist = "client_exist";
        public const string jui_message = "ui_message";

        /// <summary>
        /// 读取 JSON 文件, 文件不存在或格式错误时返回 null
        /// </summary>
        public static JObject GetJson(string _file)
        {
            try
            {
                return JObject.Parse(File.ReadAllText(_file));
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static string GetString(JObject _json, string _key)
        {
            if (_json == null || _json[_key] == null)
                return "";
            return _json[_key].ToString();
        }

        public static bool CheckJsonKey(JObject _json, string _key, JTokenType _type)
        {
            return _json != null && _json[_key] != null && _json[_key].Type == _type;
        }
    }
}
