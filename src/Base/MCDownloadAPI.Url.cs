namespace Base
{
    /// <summary>
    /// 下载源: 先用 Minecraft 官方地址，再用镜像
    /// </summary>
    partial class MCDownloadAPI
    {
        //资源文件: 地址 + 哈希前两位/哈希
        public const string URL_RESOURCES_ASSETS = "http://resources.download.minecraft.net/";
        public const string URL_RESOURCES_LIBRARIES = "http://bmclapi2.bangbang93.com/assets/";
        public const string URL_RESOURCES_INDEXES = "http://download.mcbbs.net/assets/";
        public const string URL_RESOURCES_ASSETS_2 = URL_RESOURCES_LIBRARIES;

        //依赖库: 地址 + maven 路径
        public const string download_libraries_url_BASE = "http://libraries.minecraft.net/";
        public const string download_libraries_url_bmcl = "http://bmclapi2.bangbang93.com/maven/";
        public const string download_libraries_url_libraries = "http://download.mcbbs.net/maven/";
        public const string URL_RESOURCES_FILE_ASSETS = download_libraries_url_BASE;
        public const string URL_RESOURCES_FILE_INDEXES = download_libraries_url_bmcl;
        public const string URL_RESOURCES_FILE_LIBRARIES = download_libraries_url_libraries;

        //资源索引: 地址 + 名称.json
        public const string URL_INDEXES_FILE_ASSETS = "http://s3.amazonaws.com/Minecraft.Download/indexes/";
        public const string URL_INDEXES_FILE_INDEXES = "http://bmclapi2.bangbang93.com/indexes/";
        public const string URL_INDEXES_FILE_LIBRARIES = "http://download.mcbbs.net/indexes/";

        //到此版本(含)为止，客户端包中的资源在 materials、sounds 下，之后在 textures 下
        public const string SOUCE_INSIDE_RESPACK_VERSION = "1.7.2";
    }
}
