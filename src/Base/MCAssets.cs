/*
 * Checks each asset object in a list against its SHA1 hash and fetches any that are missing or
 * mismatched. The game's MinecraftOldVersion flag picks the target: old_full_name for the legacy
 * layout, otherwise objects_path/hash_id/hash. Before downloading, a shared cache file named by
 * the hash is seeded with a candidate copy. The legacy path seeds it from full_name or from
 * another client's assets, and the new path seeds it only from another client. DownloadAndCopy
 * then uses the cache if its hash matches, and otherwise tries the official, BMCL and MCBBS
 * servers in that order.
 */
using System.Collections;
using System.IO;
using RalnoRio.Win;
using System.Windows.Interop;

namespace Base
{
    class MCAssets : MCDownloadAPI
    {
        /// <summary>
        /// Supplies the MinecraftOldVersion flag that decides which layout each object is checked
        /// and written in.
        /// </summary>
        public MCGAMECLIENT m_game;
        public MCAssets(MCGAMECLIENT _game)
        {
            this.m_game = _game;
        }

        /// <summary>
        /// Returns true whatever the individual downloads return. Every element must be an
        /// MCOBJECT, or the foreach cast throws InvalidCastException.
        /// </summary>
        public bool CheckAndDownloadMCObject(ArrayList _list)
        {
            foreach (MCOBJECT _object in _list)
            {
                if (this.m_game.MinecraftOldVersion)
                {
                    if (File.Exists(_object.old_full_name))
                    {
                        // A present file is kept only when its hash matches; any other is
                        // downloaded again.
                        if (MCHash.MCHashSHA1.HashSHA1File(_object.old_full_name) == _object.hash)
                            continue;
                    }

                    this.DownloadMCLegacy(_object);
                    continue;
                }

                // New layout: a file at full_name is kept only if its SHA1 matches.
                if(File.Exists(_object.full_name))
                {
                    if (MCHash.MCHashSHA1.HashSHA1File(_object.full_name) == _object.hash)
                        continue;
                }

                this.DownloadMCObject(_object);
            }

            return true;
        }

        public bool DownloadMCLegacy(MCOBJECT _object)
        {
            WinRunGame.ShowText("下载:\r\n" + _object.file_name);

            string file = _object.old_full_name;
            MCDirectory.CreateDirectoryFromFileName(file);

            // The URL is the server base plus hash_id, a slash, then hash. For example, hash_id
            // "3f" and hash "3f9c" give base + "3f/3f9c".
            string url_official = URL_RESOURCES_OFFICIAL + _object.hash_id + "/" + _object.hash;
            string url_bmcl = URL_RESOURCES_BMCL + _object.hash_id + "/" + _object.hash;
            string url_mcbbs = URL_RESOURCES_MCBBS + _object.hash_id + "/" + _object.hash;


            string objects_cache_file = this.GetObjectCachePath() + "/" + _object.hash;

            // Seeding copies without checking the hash. DownloadAndCopy verifies the cache first,
            // so a bad seed just falls through to a download into the same cache path.
            if (File.Exists(_object.full_name))
            {
                File.Copy(_object.full_name, objects_cache_file, true);
            }
            else
            {
                string hash_file_path = this.GetObjectFromOtherGameClient(_object);
                if (!string.IsNullOrEmpty(hash_file_path))
                    File.Copy(hash_file_path, objects_cache_file, true);
            }


            // Servers are tried in order official, BMCL, MCBBS; each attempt reuses the same
            // cache file.
            if (this.DownloadAndCopy(url_official, objects_cache_file, file, _object.hash))
                return true;

            if (this.DownloadAndCopy(url_bmcl, objects_cache_file, file, _object.hash))
                return true;

            if (this.DownloadAndCopy(url_mcbbs, objects_cache_file, file, _object.hash))
                return true;


            // Reached only when all three servers fail; the target file is left untouched because
            // copying happens only after a hash match.
            return false;
        }

        /// <summary>
        /// The cache sits under the process's current working directory, so changing that directory
        /// moves the cache. The value returned by CheckAndCreateDirectory is used as-is.
        /// </summary>
        public string GetObjectCachePath()
        {
            string objects_path = Directory.GetCurrentDirectory() + "/user_data/objects";
            string path = MCDirectory.CheckAndCreateDirectory(objects_path);
            return path;
        }

        public bool DownloadMCObject(MCOBJECT _object)
        {
            WinRunGame.ShowText("下载:\r\n" + _object.file_name);

            // The hash_id subdirectory is ensured before the target file path is built inside it.
            string path = MCDirectory.CheckAndCreateDirectory (_object.objects_path + "/" + _object.hash_id);
            string file = path + "/" + _object.hash;

            string url_official = URL_RESOURCES_OFFICIAL + _object.hash_id + "/" + _object.hash;
            string url_bmcl = URL_RESOURCES_BMCL + _object.hash_id + "/" + _object.hash;
            string url_mcbbs = URL_RESOURCES_MCBBS + _object.hash_id + "/" + _object.hash;

            string objects_cache_file = this.GetObjectCachePath() + "/" + _object.hash;

            // Unlike the legacy path, no copy from full_name is tried here, because full_name is
            // the kind of file being produced.
            string hash_file_path = this.GetObjectFromOtherGameClient(_object);
            if (!string.IsNullOrEmpty(hash_file_path))
                File.Copy(hash_file_path, objects_cache_file , true);

            if (this.DownloadAndCopy(url_official, objects_cache_file, file, _object.hash))
                return true;

            if (this.DownloadAndCopy(url_bmcl, objects_cache_file, file, _object.hash))
                return true;

            if (this.DownloadAndCopy(url_mcbbs, objects_cache_file, file, _object.hash))
                return true;

            return false;
        }

        /// <summary>
        /// Returns the first file, in client-list order, at MinecraftPath/assets/objects_path_sub
        /// whose SHA1 equals the object's hash. It returns an empty string for a null object or
        /// when nothing matches, and it hashes every existing candidate it reaches.
        /// </summary>
        public string GetObjectFromOtherGameClient(MCOBJECT _object)
        {
            if (_object == null)
                return string.Empty;
            // 找到所有版本组
            foreach (MCGAMECLIENT _client in SearchGame.m_mc_client_list)
            {
                if (_client == null)
                    continue;

                string file_name = _client.MinecraftPath + "/assets/" + _object.objects_path_sub;
                if (File.Exists(file_name))
                {
                    string hash = MCHash.MCHashSHA1.HashSHA1File(file_name);
                    if (hash == _object.hash)
                    {
                        return file_name;
                    }
                }
            }

            return string.Empty;
        }
    }
}
