namespace Base
{
    /// <summary>
    /// 下载源: 先用 Minecraft 官方地址，再用镜像
    /// </summary>
    partial class MCDownloadAPI
    {
        //资源文件: 地址 + 哈希前两位/哈希
        public const string URL_RESOURCES_OFFICIAL = "http://resources.download.minecraft.net/";
        public const string URL_RESOURCES_BMCL = "http://bmclapi2.bangbang93.com/assets/";
        public const string URL_RESOURCES_MCBBS = "http://download.mcbbs.net/assets/";

        //依赖库: 地址 + maven 路径
        public const string download_libraries_url_BASE = "http://libraries.minecraft.net/";
        public const string download_libraries_url_bmcl = "http://bmclapi2.bangbang93.com/maven/";
        public const string download_libraries_url_mcbbs = "http://download.mcbbs.net/maven/";

        //资源索引: 地址 + 名称.json
        public const string URL_INDEXES_FILE_OFFICIAL = "http://s3.amazonaws.com/Minecraft.Download/indexes/";
        public const string URL_INDEXES_FILE_BMCL = "http://bmclapi2.bangbang93.com/indexes/";
        public const string URL_INDEXES_FILE_MCBBS = "http://download.mcbbs.net/indexes/";

        //到此版本(含)为止，客户端包中的资源在 materials、sounds 下，之后在 textures 下
        public const string SOUCE_INSIDE_RESPACK_VERSION = "1.7.2";
    }
}
