/*
 * Pairs a source url with a local cache file path through plain get/set properties, with no
 * validation.
 */
namespace Base
{
    class MC_CLIENT_DOWNLOAD_ITEM
    {
        private string m_url;
        private string m_cache_file_path;
        public string url
        {
            get { return this.m_url; }
            set { this.m_url = value; }
        }
        public string cache_file_path
        {
            get { return this.m_cache_file_path; }
            set { this.m_cache_file_path = value; }
        }
    }
}
