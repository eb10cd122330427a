/*
 * Lists the saved worlds of a game client and reads the summary shown for each one. GetMCWorldList
 * scans the saves folder under MinecraftRunPath. It hands every subfolder that holds a level.dat
 * to GetWorld. GetWorld reads that file as a GZip-compressed NBT tree and takes GameType,
 * LastPlayed and LevelName from its Data compound. Read errors do not escape: unreadable worlds
 * are left out of the list.
 */
using Base;
using Newtonsoft.Json.Linq;
using Substrate;
using Substrate.Core;
using Substrate.Nbt;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace RalnoRio.MinecraftBase
{
    /// <summary>
    /// One world entry for display: folder path, level name, mode label, last-played text and the
    /// parsed NBT tree.
    /// </summary>
    class MCWORLD
    {
        public string show_name { get; set; }
        public string file_name_full { get; set; }
        public string type { get; set; }
        public string show_time { get; set; }
        public NbtTree world { get; set; }
    }

    class MCLevelData
    {
        private static Dictionary<TagType, System.Type> _tagRegistry;

        /// <summary>
        /// Returns null when the saves folder is missing, but an empty array when the folder exists
        /// and holds no readable worlds, so callers must handle both results.
        /// </summary>
        public static MCWORLD[] GetMCWorldList(MCGAMECLIENT _game)
        {
            string strFolderName = _game.MinecraftRunPath + @"\saves";

            if (!Directory.Exists(strFolderName))
            {
                return null;
            }

            string[] strWorlds = Directory.GetDirectories(strFolderName);
            ArrayList worlds = new ArrayList();

            foreach (string path in strWorlds)
            {
                if (File.Exists(path + @"\level.dat"))
                {
                    MCWORLD world = GetWorld(path);
                    if (world != null) { worlds.Add(world); }
                }
            }
            return (MCWORLD[])worlds.ToArray(typeof(MCWORLD));
        }


        /// <summary>
        /// Any exception while opening or decoding the file is caught and gives null.
        /// </summary>
        private static NbtTree TryCreateFrom(string path, CompressionType compressionType)
        {
            try
            {
                NBTFile file = new NBTFile(path);
                NbtTree tree = new NbtTree();
                tree.ReadFrom(file.GetDataInputStream(compressionType));
                return tree;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static MCWORLD GetWorld(string _path)
        {
            try
            {
                if (!Directory.Exists(_path))
                {
                    return null;
                }
                // If both reads give null, tree.Root below throws, and the catch turns that into a
                // null world.
                NbtTree tree = TryCreateFrom(_path + @"\level.dat", CompressionType.GZip) ?? TryCreateFrom(_path + @"\level.dat", CompressionType.GZip);

                int gameMode = 0;
                long lastPlayed = 0;
                string worldName = "";

                // Only the Data compound is read. A missing key keeps its default, so a world
                // without GameType gets 0 and the survival label, and one without LevelName gets
                // an empty name.
                foreach (KeyValuePair<string, TagNode> keyValuePair in tree.Root)
                {
                    if (keyValuePair.Key == "Data")
                    {
                        foreach (KeyValuePair<string, TagNode> keyValuePairData in (TagNodeCompound)keyValuePair.Value)
                        {
                            if (keyValuePairData.Key == "GameType")
                            {
                                gameMode = keyValuePairData.Value.ToTagInt();
                            }
                            if (keyValuePairData.Key == "LastPlayed")
                            {
                                lastPlayed = keyValuePairData.Value.ToTagLong();
                            }
                            if (keyValuePairData.Key == "LevelName")
                            {
                                worldName = keyValuePairData.Value.ToTagString();
                            }
                        }
                    }
                }

                string gameType = string.Empty;
                // Only modes 0 and 1 get a label; any other value, such as 2, leaves the type
                // empty.
                if (gameMode == 1) { gameType = "创造模式"; }
                else if (gameMode == 0) { gameType = "生存模式"; }

                // LastPlayed counts milliseconds since 1970, shifted by the whole hours of the
                // local base UTC offset. For example, 86,400,000 with a +8 offset gives 1970-01-02
                // 08:00:00.
                DateTime localEpoch = new DateTime(1970, 1, 1, 0, 0, 0).AddHours(TimeZoneInfo.Local.BaseUtcOffset.Hours);
                DateTime dateTime = localEpoch.AddMilliseconds(lastPlayed);

                return new MCWORLD
                {
                    file_name_full = _path,
                    show_name = worldName,
                    world = tree,
                    show_time = "游戏时间 :" + dateTime.ToString(),
                    type = gameType
                };
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
