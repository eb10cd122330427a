namespace Base
{
    /// <summary>
    /// 字符串常量
    /// </summary>
    static class RalnoRio_Strings
    {
        /// <summary>
        /// SearchJava 使用的路径、release 文件的键和显示名
        /// </summary>
        public static class SearchJava
        {
            //保存的 Java 列表，位于 App.AppDataPath 下
            public const string java_list = "/java-list.json";
            //Program Files 下的 Java 目录
            public const string path_java = "/Java";
            public const string filename_java_exe = "/bin/java.exe";
            public const string java_release = "/release";

            //只读取 jdk 开头的目录，所以搜索时路径中须有 jdk
            public const string jdk = "jdk";
            public const string jre = "jre";
            public const string filename_java = jdk;

            //release 文件的键
            public const string java_version = "JAVA_VERSION";
            public const string os_arch = "OS_ARCH";
            public const string os_version = "OS_VERSION";
            public const string os_name = "OS_NAME";

            //OS_ARCH: Java 8 为 i586 / amd64，Java 9 起为 x86 / x86_64
            public const string x32 = "i586";
            public const string x64 = "64";

            public const string symbol_minus = "-";
            public const string symbol_newline = "\r\n";
            public const string symbol_equals = "=";
            public const string symbol_quotes = "\"";
            public const string symbol_space = " ";

            //显示名: Java 1.8.0_301 (64位)
            public const string java = "Java ";
            public const string _x32 = " (32位)";
            public const string _x64 = " (64位)";
        }
    }
}
