/*
 * Checks a remote JSON manifest for a newer release, then downloads, extracts and installs the
 * update before relaunching a program. CheckUpdata takes the parsed result of GetUpdataJson and
 * stores the main executable name and the download URLs in static fields. If an update is flagged,
 * it marks the main window and, once the user agrees, passes the URL list to WinUpdata.Load.
 * DownloadUpdata saves each package under FILE\Download and extracts it into a freshly emptied
 * RalnoRio_update folder below the current directory. DownloadBase reads the WinUpdata
 * cancellation token and sends progress to WinUpdata.ShowDownload. The copy methods later move the
 * extracted files up into the install folder, and the restart methods launch the next program and
 * end this process.
 */
using Base;
using RalnoRio.Win;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Updata
{
    class ELFUpdata
    {
        //外部
        public static string m_main_exe = "";
        public static ArrayList download_array = new ArrayList();
        //获取升级的信息
        public static JObject GetUpdataJson()
        {
            try
            {
                // Any network or parse failure returns null, and CheckUpdata treats null as
                // nothing to do.
                string s = MCHttpRequest.HttpPost("http://update-server.example:443/updata/file_list/1_15.json", "");
                return JObject.Parse(s);
            }
            catch (Exception)
            {
                return null;
            }
        }
        //检测升级
        public static void CheckUpdata(JObject _json)
        {
            if (_json != null)
            {
                string remote_version = EasyJson.GetString(_json, "remote_version");
                ELFUpdata.m_main_exe = EasyJson.GetString(_json, "main_exe");
                // The list is replaced on every call, so URLs from an earlier check never carry
                // over.
                download_array = new ArrayList();
                int need_update = 0;
                // Both keys are optional. A missing need_update leaves 0, so no prompt appears.
                if (_json.Property("need_update") != null)
                {
                    need_update = _json["need_update"].ToObject<int>();
                }
                if (_json.Property("download_url") != null)
                {
                    foreach (JToken token in _json["download_url"].ToObject<JArray>())
                    {
                        download_array.Add(token.ToString());
                    }
                }
                // Only the value 1 triggers the prompt, and the dialog's default button is No.
                if (need_update == 1)
                {
                    SetUIMainUpdata();
                    if (MessageBox.Show("当前有最新的版本：" + remote_version + "，是否进行升级？", "升级提示", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                    {
                        WinUpdata.Load(download_array);
                    }
                }
            }
        }
        /// <summary>
        /// Tries the URLs in order. A failed download returns false at once, and a failed
        /// extraction moves on to the next URL. The first successful extraction returns true, and
        /// an empty list returns false.
        /// </summary>
        public static bool DownloadUpdata(ArrayList _url)
        {
            foreach (string s in _url)
            {
                string file_name = Path.GetFileName(s);
                // For example, a URL ending in /pkg/a.zip is saved as <current
                // dir>\FILE\Download\a.zip.
                string download_local_save_path = GetObjectCachePath() + "\\" + file_name;
                if (DownloadBase(s, download_local_save_path))
                {
                    // The extraction folder is wiped and recreated for each attempt, so files from
                    // a failed extraction are not mixed into the next one.
                    string dir = CreateUpdataCachePath();
                    if (!Base.Zip.UnZipAll(download_local_save_path, dir))
                    {
                        continue;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    return false;
                }
            }
            return false;
        }
        /// <summary>
        /// 将当前目录下的文件复制到上一级目录
        /// </summary>
        public static int NowDIRCopyToParent()
        {
            string nowdir = Directory.GetCurrentDirectory();
            DirectoryInfo parent = Directory.GetParent(nowdir);
            string[] files = Directory.GetFiles(nowdir);
            int copied = 0;
            // Only top-level files are copied; subdirectories are ignored.
            foreach (string source_file in files)
            {
                string file_name = Path.GetFileName(source_file);
                string local_save_path = parent + "\\" + file_name;
                // Each file gets up to 30 attempts 250 ms apart, about 7.5 s, to wait out a file
                // that is still locked. The return value counts only the files that copied.
                for (int i = 0; i < 30; i++)
                {
                    try
                    {
                        File.Copy(source_file, local_save_path, true);
                    }
                    catch (Exception)
                    {
                        System.Threading.Thread.Sleep(250);
                        continue;
                    }
                    copied++;
                    break;
                }
            }
            return copied;
        }
        /// <summary>
        /// 新版本，将当前目录下的文件复制到上一级目录
        /// </summary>
        public static string MCBNNowDIRCopyToParent()
        {
            string nowdir = Directory.GetCurrentDirectory();
            string app_base = System.Windows.Forms.Application.StartupPath;
            string parent = Directory.GetParent(app_base).FullName;
            // When the working directory differs from the startup folder and already holds
            // RalnoRio.exe, it becomes the target. Otherwise the search starts at the parent of
            // the startup folder.
            if (nowdir != app_base)
            {
                if (File.Exists(nowdir + "\\RalnoRio.exe"))
                {
                    parent = nowdir;
                }
            }
            //向上逐级寻找RalnoRio.exe
            for (int i = 0; i < 6; i++)
            {
                if (File.Exists(parent + "\\RalnoRio.exe"))
                {
                    break;
                }
                else
                {
                    parent = Directory.GetParent(parent).FullName;
                }
            }
            // Files come from the startup folder, not from the current directory.
            string[] files = Directory.GetFiles(app_base);
            foreach (string source_file in files)
            {
                string file_name = Path.GetFileName(source_file);
                // The comparison ignores case. The package file is copied under the name
                // RalnoRio.exe, so RalnoRio_Update.zip becomes parent\RalnoRio.exe.
                if (file_name.ToLower() == "RalnoRio_Update.zip".ToLower())
                {
                    file_name = "RalnoRio.exe";
                    // If one delete throws, the catch skips the deletes after it without notice,
                    // and the copy below still proceeds.
                    try
                    {
                        File.Delete(parent + "\\RalnoRio.exe");
                        File.Delete(parent + "\\RalnoRio_Update.exe");
                        File.Delete(parent + "\\RalnoRioCleanCacheWizard.exe");
                        File.Delete(parent + "\\RalnoRioUpdate.exe");
                        File.Delete(parent + "\\RalnoRio.exe");
                        File.Delete(parent + "\\ElfCore.dll");
                        File.Delete(parent + "\\ElfUI.dll");
                    }
                    catch (Exception)
                    {
                    }
                }
                string local_save_path = parent + "\\" + file_name;
                // Uses the same 30 × 250 ms retry as NowDIRCopyToParent, but failures are neither
                // counted nor reported.
                for (int i = 0; i < 30; i++)
                {
                    try
                    {
                        File.Copy(source_file, local_save_path, true);
                    }
                    catch (Exception)
                    {
                        System.Threading.Thread.Sleep(250);
                        continue;
                    }
                    break;
                }
            }
            // Returns the resolved install directory, which a caller can pass to the two-argument
            // ReStartProcessAndExit.
            return parent;
        }
        /// <summary>
        /// 启动RalnoRio并关闭本程序
        /// </summary>
        public static void StartCopyProcessAndExit()
        {
            ProcessStartInfo info = new ProcessStartInfo();
            string mainexe = string.IsNullOrEmpty(ELFUpdata.m_main_exe) ? "RalnoRio.exe" : ELFUpdata.m_main_exe;
            string update_dir = Directory.GetCurrentDirectory() + "\\" + "RalnoRio_update";
            // The extracted executable starts with RalnoRio_update as its working directory. Its
            // current-directory-based copy methods then see the extracted files, with the install
            // folder as their parent.
            info.Arguments = "EndUpdate " + mainexe;
            info.FileName = update_dir + "\\" + mainexe;
            info.WorkingDirectory = update_dir;
            info.UseShellExecute = false;
            Process.Start(info);
            // Exits at once after launching, so the new process runs on its own.
            Environment.Exit(0);
        }
        /// <summary>
        /// 重启指定exe文件
        /// </summary>
        /// <param name="_run_file_name"></param>
        public static void ReStartProcessAndExit(string _run_file_name)
        {
            ProcessStartInfo info = new ProcessStartInfo();
            // Runs the named file from the parent of the current directory, which is the folder
            // that NowDIRCopyToParent fills.
            string app_base = Directory.GetParent(Directory.GetCurrentDirectory()).FullName;
            info.Arguments = "C7E8E8B10DFFD305F77BBDC7B64A577";
            info.FileName = app_base + "\\" + _run_file_name;
            info.WorkingDirectory = app_base;
            info.UseShellExecute = false;
            Process.Start(info);
            Environment.Exit(0);
        }
        /// <summary>
        /// Runs the file from the given directory with the argument RUN and first shows its full
        /// path. No working directory is set, so the child inherits this process's working
        /// directory.
        /// </summary>
        public static void ReStartProcessAndExit(string _run_file_name, string _path)
        {
            ProcessStartInfo info = new ProcessStartInfo();
            info.Arguments = "RUN";
            info.FileName = _path + "\\" + _run_file_name;
            MessageBox.Show(info.FileName, "最新的文件打开");
            info.UseShellExecute = false;
            Process.Start(info);
            Environment.Exit(0);
        }
        public static void DeleteUpdataCache()
        {
            string update_dir = Directory.GetCurrentDirectory() + "\\" + "RalnoRio_update";
            // Deletes the extraction folder recursively, including every file in it.
            if (Directory.Exists(update_dir)) Directory.Delete(update_dir, true);
        }
        /// <summary>
        /// 创建Update临时目录
        /// </summary>
        /// <returns></returns>
        public static string CreateUpdataCachePath()
        {
            string update_dir = Directory.GetCurrentDirectory() + "\\" + "RalnoRio_update";
            // Deleting and then recreating guarantees an empty folder for each extraction.
            if (Directory.Exists(update_dir)) Directory.Delete(update_dir, true);
            if (!Directory.Exists(update_dir)) Directory.CreateDirectory(update_dir);
            return update_dir;
        }
        /// <summary>
        /// 获取下载文件本地保存路径
        /// </summary>
        /// <returns></returns>
        public static string GetObjectCachePath()
        {
            string download_cache_path = MCDirectory.CheckAndCreateDirectory(Directory.GetCurrentDirectory() + "\\FILE\\Download");
            if (!Directory.Exists(download_cache_path)) Directory.CreateDirectory(download_cache_path);
            return download_cache_path;
        }
        /// <summary>
        /// Turns the version text orange with a hand cursor and shows the new-version image. It
        /// touches MainWindow controls directly, so it has to run on the WPF UI thread.
        /// </summary>
        public static void SetUIMainUpdata()
        {
            MainWindow.thisFrm.textBlockSoftVersion.Foreground = Brushes.Orange;
            MainWindow.thisFrm.textBlockSoftVersion.Cursor = Cursors.Hand;
            MainWindow.thisFrm.imageNewSoftVersion.Visibility = Visibility.Visible;
            MainWindow.thisFrm.imageNewSoftVersion.Cursor = Cursors.Hand;
        }
        /// <summary>
        /// 下载地址里面的文件
        /// </summary>
        /// <param name="_url"></param>
        /// <param name="_save_path"></param>
        /// <returns></returns>
        public static bool DownloadBase(string _url, string _save_path)
        {
            try
            {
                #region 初始化操作
                System.Net.WebRequest webRequest = System.Net.WebRequest.Create(_url);
                System.Net.WebResponse webResponse = webRequest.GetResponse();
                if (webResponse.ContentType.ToLower().StartsWith("text/"))
                {
                    webResponse.Close();
                    return false;
                }
                #endregion
                long totalBytes = webResponse.ContentLength;//文件总长度
                long totalDownloadedByte = 0;//已经下载的长度
                int old_num = 0;
                byte[] by = new byte[1024 * 50];
                // File.Create truncates any existing file of the same name.
                System.IO.Stream stFile = System.IO.File.Create(_save_path);
                System.IO.Stream stNet = webResponse.GetResponseStream();
                try
                {
                    int read;
                    do
                    {
                        read = stNet.Read(by, 0, by.Length);
                        if (read > 0)
                        {
                            stFile.Write(by, 0, read);
                            totalDownloadedByte = read + totalDownloadedByte;
                            // Cancellation is checked after each chunk is written. Returning false
                            // leaves a partial file, and the finally block still closes both
                            // streams.
                            if(WinUpdata.m_cancel_token_source.IsCancellationRequested)
                            {
                                return false;
                            }
                            // Progress is sent only when the whole percentage changes: 512000 of
                            // 2048000 bytes gives 25, and a repeated 25 is not sent again. An
                            // unknown length (-1) disables reporting.
                            if (totalBytes > 0 && (int)((double)totalDownloadedByte / (double)totalBytes * 100.0) != old_num)
                            {
                                old_num = (int)((double)totalDownloadedByte / (double)totalBytes * 100.0);
                                WinUpdata.ShowDownload(old_num);
                            }
                        }
                    } while (read > 0);
                }
                catch (Exception)
                {
                    return false;
                }
                finally
                {
                    stFile.Close();
                    stNet.Close();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
