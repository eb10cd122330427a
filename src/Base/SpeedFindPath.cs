/*
 * Searches the file system breadth-first, one directory level per call, for directories whose path
 * contains a given fragment and which hold a given file or folder. Each GetNextPage call tests the
 * current level and returns all of its subdirectories as the next level. The Start overloads
 * repeat this a fixed number of times, beginning from one path or from every logical drive, and
 * StartTask runs the drive version on a task. Matches collect in one list, read through
 * GetPathFind, which keeps growing across runs on the same instance.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading.Tasks;

namespace Base
{
    internal class SpeedFindPath
    {
        private string m_path;
        private string m_file;

        /// <summary>
        /// Holds matching directory paths as strings; it is only ever added to and never cleared.
        /// </summary>
        private ArrayList m_path_find;
        public SpeedFindPath(string _path, string _file)
        {
            m_path_find = new ArrayList();
            m_path = _path;
            m_file = _file;
        }

        public ArrayList GetPathFind()
        {
            return m_path_find;
        }

        /// <summary>
        /// Drive root names, such as "D:\\".
        /// </summary>
        public ArrayList GetDisk()
        {
            ArrayList t_array = new ArrayList();
            DriveInfo[] drives = DriveInfo.GetDrives();//取出所有盘符 
            foreach (DriveInfo item in drives)
            {
                t_array.Add(item.Name);
            }

            return t_array;
        }

        public string[] GetLogicalDrives()
        {
            return Directory.GetLogicalDrives();
        }

        public string[] GetPage()
        {
            return System.IO.Directory.GetLogicalDrives();
        }

        public string[] GetNextPage(string[] _path)
        {
            string[] path_array = new string[] { };

            foreach (string item_path in _path)
            {
                // The exact path "c:\\" (in any case) and any path containing "$recycle" are
                // skipped together with everything under them, so a search started from the drives
                // never descends into drive C.
                if (!(item_path.ToLower() == "c:\\" || item_path.ToLower().IndexOf("$recycle") != -1))
                {
                    try
                    {
                        // item_path + m_file is a plain concatenation: "D:\\Games\\.minecraft"
                        // with m_file "\\versions" checks "D:\\Games\\.minecraft\\versions", so
                        // m_file needs a leading separator for paths that don't end in one.
                        if (item_path.IndexOf(m_path) >= 0)
                        {
                            if (File.Exists(item_path + m_file) || Directory.Exists(item_path + m_file))
                            {
                                m_path_find.Add(item_path);
                            }
                        }

                        string[] sub_dirs = Directory.GetDirectories(item_path);

                        // If reading a directory fails, for example because access is denied, the
                        // empty catch drops that directory's subtree and the loop continues with
                        // the next path.
                        path_array = MergerArray(path_array, sub_dirs);
                    }
                    catch (Exception ex)
                    {

                    }
                }
            }

            return path_array;
        }

        /// <summary>
        /// Returns a new array holding First followed by Second; neither input is changed.
        /// </summary>
        public string[] MergerArray(string[] First, string[] Second)
        {
            string[] Result = new string[First.Length + Second.Length];
            First.CopyTo(Result, 0);
            Second.CopyTo(Result, First.Length);
            return Result;
        }

        /// <summary>
        /// The last level is returned but never tested: with _page 1, only _path itself is checked,
        /// and with _page 2, its direct subdirectories are checked as well. Always returns true.
        /// </summary>
        public bool Start(int _page, string _path)
        {
            string[] _path_array = new string[] { _path };
            for (int i = 0; i < _page; i++)
            {
                _path_array = GetNextPage(_path_array);
            }

            return true;
        }

        public bool Start(int _page)
        {
            string[] _path_array = GetLogicalDrives();
            for (int i = 0; i < _page; i++)
            {
                _path_array = GetNextPage(_path_array);
            }

            return true;
        }

        /// <summary>
        /// The task's result is always true; read GetPathFind only after the task has finished.
        /// </summary>
        public Task<bool> StartTask(int _page)
        {
            return Task.Factory.StartNew(() =>
            {
                string[] _path_array = GetLogicalDrives();
                for (int i = 0; i < _page; i++)
                {
                    _path_array = GetNextPage(_path_array);
                }
                return true;
            });
        }
    }
}
