/*
 * Works out which Java runtime archives to fetch and hands each one to the UI download list
 * instead of downloading it here. A request of "auto" checks the working directory for the
 * .jre_1.8.0 and .jre_1.7.0 folders and queues each one that is missing. Any other string is
 * reduced to 1.8.0 or 1.7.0. GetDownloadUrl pairs that version and the bitness from
 * MCSysem.Is64BitSys with one of four fixed URLs and a zip path under the jre_cache folder.
 * Failures come back as a JAVA_DOWNLOAD_RET rather than as thrown exceptions.
 */
using Base;
using System;
using System.Collections;
using System.IO;

namespace RalnoRio.MinecraftBase
{
    /// <summary>
    /// Describes one runtime archive: where to fetch it, where its zip is cached, and the label
    /// shown in the download list.
    /// </summary>
    public class JAVA_DOWNLOAD_ITEM
    {
        public string url { get; set; }     //下载地址
        public string cache_file_path { get; set; } //缓存文件位置
        public string java_version { get; set; } //java版本
    }

    public class JAVA_DOWNLOAD_RET
    {
        public bool ok { get; set; }
        public string message { get; set; }
    }

    class MCDownloadJava
    {
        /// <summary>
        /// Fixed archive URLs, one per version and architecture; 64 or 86 in the name marks x64 or
        /// x86.
        /// </summary>
        static public readonly string javaUrl_180_64 = "https://jre-mirror.example/openjdk/openjdk_x64_jre1.8.0_202.zip";
        static public readonly string javaUrl_170_64 = "https://jre-mirror.example/openjdk/openjdk_x64_jre1.7.0_80.zip";
        static public readonly string javaUrl_180_86 = "https://jre-mirror.example/openjdk/openjdk_x86_jre1.8.0_202.zip";
        static public readonly string javaUrl_170_86 = "https://jre-mirror.example/openjdk/openjdk_x86_jre1.7.0_80.zip";

        /// <summary>
        /// Returns ok=true once the items are queued with the UI, not once they are downloaded. A
        /// non-string argument throws InvalidCastException. A null one reaches GetDownloadUrl,
        /// where IndexOf throws. Both are caught below and returned as ok=false with the exception
        /// message.
        /// </summary>
        public JAVA_DOWNLOAD_RET DownloadJavaAutoThread(object _version)
        {
            try
            {
                ArrayList javaList = new ArrayList();
                string strJavaVersion = (string)_version;

                if (strJavaVersion == "auto")
                {
                    if (!Directory.Exists(Directory.GetCurrentDirectory() + @"\.jre_1.8.0"))  //1.8.0
                    {
                        javaList.Add(GetDownloadUrl("1.8.0", MCSysem.Is64BitSys()));
                    }

                    if (!Directory.Exists(Directory.GetCurrentDirectory() + @"\.jre_1.7.0"))  // 1.7.0
                    {
                        javaList.Add(GetDownloadUrl("1.7.0", MCSysem.Is64BitSys()));
                    }
                }
                else
                {
                    //其他版本
                    javaList.Add(GetDownloadUrl(strJavaVersion, (MCSysem.Is64BitSys())));
                }

                // Only auto mode can leave the list empty, when both runtime folders already
                // exist, because the explicit branch always adds one item.
                if (javaList.Count == 0)
                {
                    return new JAVA_DOWNLOAD_RET
                    {
                        ok = false,
                        message = "找不到下载JAVA",
                    };
                }

                //通知UI界面开始下载java
                foreach (JAVA_DOWNLOAD_ITEM o in javaList)
                {
                    // Each item becomes a Java-type entry labelled from java_version, for example
                    // "JAVA :1.8.0 x64".
                    UIThread.MainUIDownload.AddDownloadItem(new UIThread.MAIN_DOWNLOAD_ITEM
                    {
                        type = UIThread.DownloadType.Java,
                        java = o,
                        showName = "JAVA :" + o.java_version
                    });
                }

                return new JAVA_DOWNLOAD_RET
                {
                    ok = true,
                    message = "java下载线程创建成功",
                };
            }
            catch (Exception e)
            {
                // Items queued before the exception stay in the download list.
                UIThread.MainUIDownload.Show(false);
                return new JAVA_DOWNLOAD_RET
                {
                    ok = false,
                    message = e.Message,
                };
            }
        }

        /// <summary>
        /// Both wrappers discard the JAVA_DOWNLOAD_RET and return true whatever happened.
        /// </summary>
        public bool DownloadJavaAuto()
        {
            DownloadJavaAutoThread("auto");
            return true;
        }

        public bool DownloadJavaVersion(string _version)
        {
            DownloadJavaAutoThread(_version);
            return true;
        }

        /// <summary>
        /// Matches by substring and tests 1.8.0 first, so "jre1.7.0_80" gives 1.7.0, while a string
        /// containing neither, such as "11", falls back to 1.8.0. Since only these two values come
        /// back, the default case in GetDownloadUrl is never reached.
        /// </summary>
        public string JavaVersionMatch(string _version)
        {
            if (_version.IndexOf("1.8.0") != -1) { return "1.8.0"; }
            if (_version.IndexOf("1.7.0") != -1) { return "1.7.0"; }
            return "1.8.0";
        }

        public JAVA_DOWNLOAD_ITEM GetDownloadUrl(string _version, bool _x64)
        {
            string cacheFile = "";
            string downloadUrl = "";
            string showVersion = "";
            string cachePath = GetObjectCachePath();

            switch (JavaVersionMatch(_version))
            {
                case "1.8.0":
                    if (_x64)
                    {
                        cacheFile = cachePath + @"\java_1.8_x64.zip";
                        downloadUrl = javaUrl_180_64;
                        showVersion = "1.8.0 x64";
                    }
                    else
                    {
                        cacheFile = cachePath + @"\java_1.8_x86.zip";
                        downloadUrl = javaUrl_180_86;
                        showVersion = "1.8.0 x86";
                    }
                    break;
                case "1.7.0":
                    if (_x64 == true)
                    {
                        cacheFile = cachePath + @"\java_1.7_x64.zip";
                        downloadUrl = javaUrl_170_64;
                        showVersion = "1.7.0 x64";
                    }
                    else
                    {
                        cacheFile = cachePath + @"\java_1.7_x86.zip";
                        downloadUrl = javaUrl_170_86;
                        showVersion = "1.7.0 x86";
                    }
                    break;
                default:
                    break;
            }

            return new JAVA_DOWNLOAD_ITEM
            {
                url = downloadUrl,
                cache_file_path = cacheFile,
                java_version = showVersion
            };
        }


        /// <summary>
        /// Returns the jre_cache folder under the working directory and creates it if the path
        /// returned by CheckAndCreateDirectory does not exist yet.
        /// </summary>
        public string GetObjectCachePath()
        {
            //获取缓存路径
            string objCachePath = MCDirectory.CheckAndCreateDirectory(Directory.GetCurrentDirectory() + @"\jre_cache");
            //缓存目录是否存在，如果不存在创建默认缓存目录
            if (!Directory.Exists(objCachePath)) { Directory.CreateDirectory(objCachePath); }

            return objCachePath;
        }
    }
}
