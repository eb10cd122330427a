/*
 * Plain data holders for describing a Java runtime. JAVA_VER stores the version, install path,
 * executable, OS name, OS version and architecture strings plus a 64-bit flag, and osself derives
 * the natives key from the OS name. JAVA_SELECT_LV pairs one JAVA_VER with an integer lv.
 */
namespace Base
{
    internal class JAVA_SELECT_LV
    {
        private JAVA_VER _java;
        private int _lv;
        public JAVA_VER java
        {
            get
            {
                return this._java;
            }
            set
            {
                this._java = value;
            }
        }

        public int lv
        {
            get
            {
                return this._lv;
            }
            set
            {
                this._lv = value;
            }
        }
    }

    /// <summary>
    /// Every property is a direct get/set over its backing field, with no validation. All strings
    /// start as null.
    /// </summary>
    internal class JAVA_VER
    {
        private string _show_name;
        private string _ver;
        private string _path;
        private string _exe;
        private string _os_name;
        private string _os_version;
        private string _os_arch;
        private bool _x64;

        public string show_name
        {
            get
            {
                return this._show_name;
            }
            set
            {
                this._show_name = value;
            }
        }

        public string ver
        {
            get
            {
                return this._ver;
            }
            set
            {
                this._ver = value;
            }
        }

        public string path
        {
            get
            {
                return this._path;
            }
            set
            {
                this._path = value;
            }
        }

        public string exe
        {
            get
            {
                return this._exe;
            }
            set
            {
                this._exe = value;
            }
        }

        public string os_name
        {
            get
            {
                return this._os_name;
            }
            set
            {
                this._os_name = value;
            }
        }

        public string os_version
        {
            get
            {
                return this._os_version;
            }
            set
            {
                this._os_version = value;
            }
        }

        public string os_arch
        {
            get
            {
                return this._os_arch;
            }
            set
            {
                this._os_arch = value;
            }
        }

        public bool x64
        {
            get
            {
                return this._x64;
            }
            set
            {
                this._x64 = value;
            }
        }

        /// <summary>
        /// 依赖库 natives 中本 Java 系统的键名，由 os_name 得出
        /// </summary>
        public string osself
        {
            // Matches substrings after lowercasing, checked in order. For example, "Windows 10"
            // becomes "windows 10" and yields "windows", "Darwin" yields "osx", and anything else,
            // even an empty string, falls through to "linux". os_name must be set before this is
            // read, because ToLower on a null field throws NullReferenceException.
            get
            {
                string name = this._os_name.ToLower();
                if (name.IndexOf("windows") != -1)
                    return "windows";
                if (name.IndexOf("darwin") != -1)
                    return "osx";
                return "linux";
            }
        }
    }
}
