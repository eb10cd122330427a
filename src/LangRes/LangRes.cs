using System.Collections.Generic;

namespace LangRes
{
    /// <summary>
    /// 界面与日志文字
    /// </summary>
    static class LangRes
    {
        private static readonly Dictionary<string, string> m_res = new Dictionary<string, string>()
        {
            //${arch} 在 natives 库名中的取值
            { "StartMinecraft_x64", "64" },
            { "StartMinecraft_32", "32" },
            { "StartMinecraft_ErrorRun", "初始化启动参数失败:" },
            { "StartMinecraft_ErrorInit", "游戏初始化失败" },
            { "StartMinecraft_ErrorRun1", "游戏进程启动失败" },
            { "StartMinecraft_ErrorRun2", "启动游戏时发生错误" },
            { "StartMinecraft_OK1", "游戏进程已启动" },
            { "StartMinecraft_OK2", "游戏启动成功" },
            { "StartMinecraft_Error1", "游戏进程没有启动" },
            { "StartMinecraft_GetMainJar", "主文件:" },
            //主文件路径的开头，相对于游戏目录
            { "StartMinecraft_GetMCPath1", @"versions\" },
            { "StartMinecraft_GetMCPathTry", "没有找到主文件，从 jar 查找" },
            { "StartMinecraft_GetMainJarJson", "合并继承版本:" },
            { "StartMinecraft_InitJson", "读取启动参数" },
            { "StartMinecraft_GetMainJarJs1", "版本中没有资源索引(assets)" },
            { "StartMinecraft_Download", "下载:\r\n" },
            { "StartMinecraft_Files", "解压本地库:" },
            { "StartMinecraft_LibPath", "读取依赖库" },
        };

        public static string Res(string _key)
        {
            return m_res[_key];
        }
    }
}
