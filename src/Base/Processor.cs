namespace Base
{
    /// <summary>
    /// 客户端搜索与保存用的路径
    /// </summary>
    static class Processor
    {
        //保存的客户端列表，位于 App.AppDataPath 下
        public const string find_list_path = "/client-list.json";

        public static class Search
        {
            //游戏目录中的 versions 文件夹，接在搜索到的目录后面
            public const string versions_path = "/versions";
        }
    }
}
