using System.Windows.Media;
using System.Runtime.CompilerServices;

namespace MinecraftBase
{
    /// <summary>
    /// Plain holder for one texture pack's display details. The file name fields are kept apart
    /// from show_name so the shown name can differ from the file on disk.
    /// </summary>
    internal class MCRESPACK
    {
        private string m_show_name;
        private string m_file_name_full;
        private string m_file_name;
        private string m_description;
        private ImageSource m_image;

        public string show_name
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_show_name; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { m_show_name = value; }
        }

        public string file_name_full
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_file_name_full; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { m_file_name_full = value; }
        }

        public string file_name
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_file_name; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { m_file_name = value; }
        }

        public string description
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_description; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { m_description = value; }
        }

        /// <summary>
        /// WPF image for the pack. It stays null unless a caller assigns one.
        /// </summary>
        public ImageSource image
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return m_image; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { m_image = value; }
        }
    }
}
