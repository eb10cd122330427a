/*
 * Holds one asset's data: its name, SHA1 hash, size, hash_id subfolder and the paths for both
 * layouts. The downloader reads these fields to build URLs, target paths and cache names.
 */
using Newtonsoft.Json.Linq;
using Substrate;

namespace Base
{
    class MCOBJECT
    {
        string m_file_name;
        /// <summary>
        /// Compared as a plain string with the output of MCHash.MCHashSHA1.HashSHA1File, so it must
        /// match that output's exact format.
        /// </summary>
        string m_hash;
        int m_size;
        string m_full_name;
        string m_hash_id;
        string m_objects_path;
        string m_objects_path_sub;
        bool m_is_old_version;
        string m_old_full_name;
        public string file_name { get { return this.m_file_name; } set { this.m_file_name = value; } }
        public string hash { get { return this.m_hash; } set { this.m_hash = value; } }
        public int size { get { return this.m_size; } set { this.m_size = value; } }
        public string full_name { get { return this.m_full_name; } set { this.m_full_name = value; } }
        public string hash_id { get { return this.m_hash_id; } set { this.m_hash_id = value; } }
        public string objects_path { get { return this.m_objects_path; } set { this.m_objects_path = value; } }
        public string objects_path_sub { get { return this.m_objects_path_sub; } set { this.m_objects_path_sub = value; } }
        public bool is_old_version { get { return this.m_is_old_version; } set { this.m_is_old_version = value; } }
        public string old_full_name { get { return this.m_old_full_name; } set { this.m_old_full_name = value; } }
    }
}
