namespace Base
{
    /// <summary>
    /// 接口地址前缀, 调用处在后面接上 id、版本或文件名
    /// </summary>
    public static class MCSetting
    {
        public const string mineClientMod = "http://www.launcher-home.example/api/mod/client/";
        public const string versionMineClientMod = "http://www.launcher-home.example/api/mod/version/";
        public const string mineClientModFile = "http://www.launcher-home.example/api/mod/file/";
        public const string mineClientAssetsInfo0 = MCDownloadAPI.URL_INDEXES_FILE_OFFICIAL;
        public const string mineClientAssetsInfo1 = MCDownloadAPI.URL_INDEXES_FILE_BMCL;
    }
}
