/*
 * Holds one mod's descriptive data and file locations as plain auto-properties with no logic of
 * their own. Arrays of these objects are built off the UI thread, handed to the main window's mod
 * list for display, and a single newly found entry can become the grid's selected item.
 */
using System.Windows;
using System.Windows.Controls;

namespace Mods
{
    class MCMOD
    {
        #region 具体定义

        public bool Mod_Enable { get; set; }

        public string Mod_NumId { get; set; }

        public string Mod_Id { get; set; }

        public string Mod_ElfId { get; set; }

        public bool Mod_ElfMod { get; set; }

        public string Mod_Name { get; set; }

        public string Mod_Ver { get; set; }

        public string Mod_MCVer { get; set; }

        public string Mod_Url { get; set; }

        public string Mod_Description { get; set; }

        public string Mod_Parent { get; set; }

        public string Mod_Dependencies { get; set; }

        public string Mod_Author { get; set; }

        public string Mod_FullPath { get; set; }

        public string Mod_FileName { get; set; }

        public string Mod_JsonInfo { get; set; }

        public string Mod_JsonElf { get; set; }

        public string Mod_EnablePath { get; set; }

        public string Mod_DisablePath { get; set; }

        #endregion
    }
}
