/*
 * Holds one mod download: its source URL, a temporary cache file path and the final file path.
 */
namespace Base
{
    class MC_MOD_DOWNLOAD_ITEM
    {
        private string _url;
        private string _cache_file_path;
        private string _file_path;
        public string url { get { return _url; } set { _url = value; } }
        public string cache_file_path { get { return _cache_file_path; } set { _cache_file_path = value; } }

        public string file_path { get { return _file_path; } set { _file_path = value; } }
    }
}
