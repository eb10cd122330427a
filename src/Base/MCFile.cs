using System;
using System.IO;

namespace Base
{
    public static class MCFile
    {
        public static int GetDirectoryFileCount(string _path)
        {
            if (!Directory.Exists(_path))
                return 0;
            return Directory.GetFiles(_path).Length;
        }

        public static void CopyFileSafe(string _src, string _dst, bool _overwrite)
        {
            MCDirectory.CreateDirectoryFromFileName(_dst);
            File.Copy(_src, _dst, _overwrite);
        }

        public static bool ShowFileSelect(string _title, string _filter, out string[] _files)
        {
            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
            dialog.Title = _title;
            dialog.Filter = _filter;
            dialog.Multiselect = true;
            bool ok = dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK && dialog.FileNames.Length > 0;
            _files = ok ? dialog.FileNames : new string[0];
            return ok;
        }

        /// <summary>
        /// 在桌面创建指向本程序的快捷方式; 失败时什么也不做
        /// </summary>
        public static void AppShortcutToDesktopLnk(string _name)
        {
            try
            {
                string exe = System.Reflection.Assembly.GetEntryAssembly().Location;
                string lnk = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), _name + ".lnk");
                dynamic shell = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell"));
                dynamic shortcut = shell.CreateShortcut(lnk);
                shortcut.TargetPath = exe;
                shortcut.WorkingDirectory = Path.GetDirectoryName(exe);
                shortcut.Save();
            }
            catch (Exception)
            {
            }
        }
    }
}
