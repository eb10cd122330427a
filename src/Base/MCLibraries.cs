/*
 * Downloads a game library file by trying three mirrors in turn. It also decides from a library's
 * JSON "rules" array whether that library applies on Windows. DownLibraries first creates the save
 * directory and the target directory under the working folder's minecraft tree when they are
 * missing. It then passes each mirror URL to the inherited DownloadAndMove.
 */
using System;
using System.IO;
using System.Security.Cryptography;

using Newtonsoft.Json.Linq;


namespace Base
{
    class MCLibraries : MCDownloadAPI
    {
        /// <summary>
        /// Returns true as soon as one mirror succeeds, and false only when all three fail. _url is
        /// a relative path appended to each mirror base, and _file_path is relative to the
        /// minecraft folder under the current working directory.
        /// </summary>
        public bool DownLibraries(string _url, string _save_file, string _file_path)
        {
            string directory_path = Path.GetDirectoryName(_save_file);

            if (!Directory.Exists(directory_path))
            {
                Directory.CreateDirectory(directory_path);
            }

            string url_base = MCDownloadAPI.download_libraries_url_BASE + _url;

            string url_bmcl = MCDownloadAPI.download_libraries_url_bmcl + _url;

            string url_mcbbs = MCDownloadAPI.download_libraries_url_mcbbs + _url;

            // The path is joined with backslashes, so it has Windows form; for example, _file_path
            // "a\b.jar" gives <cwd>\minecraft\a\b.jar.
            string minecraft_game_path = Directory.GetCurrentDirectory() + @"\minecraft" + @"\" + _file_path;

            if (!Directory.Exists(Path.GetDirectoryName(minecraft_game_path)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(minecraft_game_path));
            }

            // Mirrors are tried in a fixed order (base, bmcl, mcbbs), and a later one is requested
            // only when the previous call returned false.
            if (!DownloadAndMove(url_base, minecraft_game_path, _save_file))
            {
                if (!DownloadAndMove(url_bmcl, minecraft_game_path, _save_file))
                {
                    if (!DownloadAndMove(url_mcbbs, minecraft_game_path, _save_file))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns true when the item has no "rules" property. Returns false when "rules" exists
        /// but is not an array. Otherwise the rule loop decides.
        /// </summary>
        static public bool CheckLibrariesRules(JObject _item)
        {
            if (_item.Property("rules") != null)
            {
                if (_item["rules"].Type == JTokenType.Array)
                {
                    bool allowed = true;
                    bool disallowed = false;

                    // Rules apply in order, and each later allow or disallow rule overwrites the
                    // earlier value of its flag. For example, allow (no os) then disallow for os
                    // osx leaves allowed true and disallowed false, giving true. A lone allow for
                    // osx leaves allowed false, giving false.
                    foreach (JObject value in _item["rules"])
                    {
                        // Rules with no "action", or with an action other than allow or disallow,
                        // change neither flag.
                        if (value.Property("action") != null)
                        {
                            string action = value["action"].ToString();

                            if (action == "allow")
                            {
                                if (value.Property("os") != null)
                                {
                                    if (value["os"]["name"].ToString() == "windows")
                                    {
                                        allowed = true;
                                    }
                                    else
                                    {
                                        allowed = false;
                                    }
                                }
                                else
                                {
                                    allowed = true;
                                }
                            }
                            else if (action == "disallow")
                            {
                                if (value.Property("os") != null)
                                {
                                    if (value["os"]["name"].ToString() == "windows")
                                    {
                                        disallowed = true;
                                    }
                                    else
                                    {
                                        disallowed = false;
                                    }
                                }
                                else
                                {
                                    disallowed = true;
                                }
                            }
                        }
                    }

                    // An empty rules array keeps the starting values, true and false, so the
                    // library is accepted.
                    if (allowed && !disallowed)
                    {
                        return true;
                    }
                }
                return false;
            }

            return true;
        }
    }
}
