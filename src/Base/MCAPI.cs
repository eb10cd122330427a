namespace Base
{
    /// <summary>
    /// 启动器网站的客户端列表和资源包列表接口, 以及列表项的键
    /// </summary>
    public static class MCAPI
    {
        public const string _JSON_CLIENT_LIST = "http://www.launcher-home.example/api/client/list.json";
        public const string _JSON_RESPACK_LIST = "http://www.launcher-home.example/api/respack/list.json";

        public const string _JSON_KEY_NAME = "name";
        public const string _JSON_KEY_URL = "url";
        public const string _JSON_KEY_ID = "id";
        public const string _JSON_KEY_SPACK = "spack";
    }
}
