/*
 * Wraps one integer id behind a plain get/set property, with no other state.
 */
namespace Base
{
    public class CLIENT_DOWNLOAD_ITEM
    {
        private int m_id;
        public int id
        {
            get { return this.m_id; }
            set { this.m_id = value; }
        }
    }
}
