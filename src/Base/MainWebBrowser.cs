namespace Base
{
    /// <summary>
    /// 资源页的起始地址
    /// </summary>
    public static class MainWebBrowserRes
    {
        public const string maincode_url = "http://www.launcher-home.example/resource?gameID=1";
    }

    /// <summary>
    /// 首页的起始地址
    /// </summary>
    public static class MainWebBrowserIndex
    {
        public const string maincode_url = "http://www.launcher-home.example/index";
    }
}
