/*
 * Holds the display data of one entry as plain settable properties with no checks or other logic:
 * a shown name, a full and a short file name, a description and an image.
 */
using System.Windows.Media;

namespace MinecraftBase
{
    internal class MCRESPACK
    {
        private string m_show_name;
        private string m_file_name_full;
        private string m_file_name;
        private string m_description;
        private ImageSource m_image;

        public string show_name
        {
            get { return m_show_name; }
            set { m_show_name = value; }
        }

        public string file_name_full
        {
            get { return m_file_name_full; }
            set { m_file_name_full = value; }
        }

        public string file_name
        {
            get { return m_file_name; }
            set { m_file_name = value; }
        }

        public string description
        {
            get { return m_description; }
            set { m_description = value; }
        }

        /// <summary>
        /// The ImageSource type ties this class to WPF, and any WPF image kind can be stored; the
        /// reference is kept exactly as it is given.
        /// </summary>
        public ImageSource image
        {
            get { return m_image; }
            set { m_image = value; }
        }
    }
}
