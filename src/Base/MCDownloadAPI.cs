/*
 * Provides download helpers that fetch a URL into a cache file and then move or copy it to a
 * destination. Most variants verify the SHA1 hash, and any exception becomes a false return. The
 * three static arrays list URL bases for assets, libraries and indexes, each in the fixed order
 * official, BMCL, MCBBS.
 */
using System;
using RalnoRio.Win;
using System.IO;

namespace Base
{
    partial class MCDownloadAPI
    {
        /// <summary>
        /// Performs no hash check. If _file already exists, the fresh cache file stays where it is,
        /// the destination is not replaced, and true is still returned.
        /// </summary>
        public bool DownloadAndMove(string _url, string _cache_file, string _file)
        {
            try
            {
                WebDownKai webdown = new WebDownKai();
                webdown.DownloadFile(_url, _cache_file);

                if (!File.Exists(_file))
                {
                    this.MoveFileTry(_cache_file, _file);
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Missing source is not an error; still returns true. An existing _file is replaced.
        /// </summary>
        public bool MoveFileTry(string _cache_file, string _file)
        {
            if(File.Exists(_cache_file))
            {
                //移动
                string sPath = Path.GetDirectoryName(_file);
                if(Directory.Exists(sPath) == false)
                    Directory.CreateDirectory(sPath);

                // File.Move throws if the destination exists, so any old file is deleted first.
                if (File.Exists(_file))
                    File.Delete(_file);
                File.Move(_cache_file, _file);
            }
            return true;
        }

        /// <summary>
        /// Reuses a cache file whose hash already matches, skipping the network. On a hash mismatch
        /// after downloading, the bad cache file stays behind and false is returned, so the caller
        /// can try the next server.
        /// </summary>
        public bool DownloadAndMove(string _url, string _cache_file, string _file, string _sha1)
        {
            try
            {
                // check exist object cache file 
                if (File.Exists(_cache_file) && MCHash.MCHashSHA1.HashSHA1File(_cache_file) == _sha1)
                {
                    this.MoveFileTry(_cache_file, _file);
                    return true;
                }


                WebDownKai webdown = new WebDownKai();
                webdown.DownloadFile(_url, _cache_file);

                if (MCHash.MCHashSHA1.HashSHA1File(_cache_file) == _sha1)
                {
                    this.MoveFileTry(_cache_file, _file);
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Copying with overwrite keeps the verified cache file in place, so later objects with the
        /// same hash can reuse it without a download.
        /// </summary>
        public bool DownloadAndCopy(string _url, string _cache_file, string _file, string _sha1)
        {
            try
            {
                //check exist object cache file 
                if (File.Exists(_cache_file) && MCHash.MCHashSHA1.HashSHA1File(_cache_file) == _sha1)
                {
                    File.Copy(_cache_file, _file, true);
                    return true;
                }

                WebDownKai webdown = new WebDownKai();
                webdown.DownloadFile(_url, _cache_file);

                if (MCHash.MCHashSHA1.HashSHA1File(_cache_file) == _sha1)
                {
                    File.Copy(_cache_file, _file, true);
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Index 0 is official, 1 is BMCL and 2 is MCBBS; the other two arrays keep the same order.
        /// </summary>
        public static readonly string[] AssetsUrllist = 
        {
            URL_RESOURCES_OFFICIAL,
            URL_RESOURCES_BMCL,
            URL_RESOURCES_MCBBS,
        };

        public static readonly string[] LibrariesUrllist = 
        {
            download_libraries_url_BASE,
            download_libraries_url_bmcl,
            download_libraries_url_mcbbs,
        };

        public static readonly string[] IndexesUrllist = 
        {
            URL_INDEXES_FILE_OFFICIAL,
            URL_INDEXES_FILE_BMCL,
            URL_INDEXES_FILE_MCBBS,
        };
    }
}
