/*
 * Lists the resource pack files in a game's resourcepacks folder, extracts and caches their
 * pack.png icons, and selects a pack in the options file. Icons are cached under the app data
 * mcres folder as "<name>.jpg", and both GetResourcePackImageStream and GetResourcePackType read
 * that cache before opening the archive. For game versions below 1.8, UseThisResourcePack tests
 * the icon with Is180Version and crops it with ChangeToLowerVersion. It then zips the cropped icon
 * and a minimal pack.mcmeta into a second archive and lists both packs under resourcePacks.
 */
using Base;
using RalnoRio.MCClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Media;

namespace MinecraftBase
{
    class MCResourcePacks
    {
        //使用此资源包
        public static void UseThisResourcePack(MCGAMECLIENT _game, string _pack_name, string _pack_full_path)
        {
            Version ver = FindClientInfo.GetGameVersionEx(_game);
            String res_pack_name_ex = String.Empty;

            try
            {
                if (ver < new Version("1.8.0.0"))
                {
                    if (File.Exists(_pack_full_path))
                    {
                        Stream _stream = SharpZip.UnZipFileStream(_pack_full_path, "pack.png");
                        if (_stream != null)
                        {
                            _stream.Seek(0, System.IO.SeekOrigin.Begin);
                            // Only square icons pass this test. For example, a 128x128 icon
                            // passes, so ChangeToLowerVersion cannot return null here.
                            if (Is180Version(_stream))
                            {
                                Bitmap bmp = ChangeToLowerVersion(_stream);
                                int ampersandCount = Regex.Matches(_pack_name, "&").Count;
                                // With two to four '&' the name is cut at the first one, so
                                // "Pack&x&y" becomes "Pack.Litx". With one or more than four, the
                                // whole name is kept, as in "Pack&x.Litx".
                                if (ampersandCount == 4 || ampersandCount == 3 || ampersandCount == 2)
                                {
                                    res_pack_name_ex = _pack_name.Substring(0, _pack_name.IndexOf("&")) + ".Litx";
                                }
                                else
                                {
                                    res_pack_name_ex = _pack_name + ".Litx";
                                }

                                String path = _game.MinecraftRunPath + @"\resourcepacks\" + res_pack_name_ex;
                                String f_path = path + @"\pack.mcmeta";
                                String f_path_llk = path + @"\pack.png.llk";
                                String path_new = path + @"\pack.png";
                                MCDirectory.CheckAndCreateDirectory(path);
                                System.IO.File.WriteAllText(f_path, @"{""pack"":{""pack_format"":1,""description"":""The RalnoRio is brushing port.""}}");
                                bmp.Save(path_new, System.Drawing.Imaging.ImageFormat.Png);
                                // The original icon, taken from the cache or the archive, is kept
                                // beside the cropped one as pack.png.llk.
                                using (FileStream fs = new FileStream(f_path_llk, FileMode.Create))
                                using (Stream icon = GetResourcePackImageStream(_pack_full_path))
                                {
                                    icon.CopyTo(fs);
                                }
                                // The folder is zipped to "<name>.Litx.Lit" and then deleted, so
                                // only the archive remains in resourcepacks.
                                Zip.ToZip(path, path + ".Lit");
                                System.IO.Directory.Delete(path, true);
                            }
                            _stream.Close();
                        }
                    }
                }
            }
            catch (Exception) { }

            // Any exception above is swallowed and the options are still written. Because
            // res_pack_name_ex is set before the files are written, a failure after that point
            // still lists the ".Lit" archive.
            MCOptions _opt = new MCOptions(_game.MinecraftRunPath + "\\Options.txt");
            JArray arr = null;
            if (res_pack_name_ex != String.Empty)
            {
                // Serialized compactly with the original pack first, as in
                // ["Pack&x&y","Pack.Litx.Lit"]. Without a conversion, the result is ["Pack&x&y"].
                arr = new JArray() {
                        _pack_name,
                        res_pack_name_ex +".Lit"
                };
            }
            else
            {
                arr = new JArray(_pack_name);
            }

            _opt.WriteKey("resourcePacks", arr.ToString(Newtonsoft.Json.Formatting.None), true);
        }

        //将1.8及以上资源包转换为老版本
        public static Bitmap ChangeToLowerVersion(Stream _stream)
        {
            // Rewinds because Is180Version has already read the same stream.
            _stream.Seek(0, System.IO.SeekOrigin.Begin);
            using (Bitmap bmp = new Bitmap(_stream))
            {
                // An icon twice as wide as it is tall yields null. Otherwise the top half is
                // copied, so a 128x128 icon gives a new 128x64 bitmap that the caller owns.
                if (bmp.Width == (bmp.Height * 2))
                {
                    return null;
                }
                else
                {
                    int width = bmp.Width;
                    int height = bmp.Height / 2;
                    Bitmap bmp_dest = new Bitmap(width, height);
                    using (Graphics g = Graphics.FromImage(bmp_dest))
                    {
                        Rectangle rect1 = new Rectangle(0, 0, width, height);
                        Rectangle rect2 = new Rectangle(0, 0, width, height);
                        // The source and destination rectangles are identical, so this crops
                        // without scaling.
                        g.DrawImage(bmp, rect1, rect2, GraphicsUnit.Pixel);
                    }
                    return bmp_dest;
                }
            }
        }

        //资源包是否高版本,即图标宽高相等的资源包
        public static bool Is180Version(Stream _stream)
        {
            _stream.Seek(0, System.IO.SeekOrigin.Begin);
            using (Bitmap bmp = new Bitmap(_stream))
            {
                // A 128x64 icon gives false and a 128x128 icon gives true. Every other shape also
                // gives false.
                if (bmp.Width == bmp.Height * 2)
                {
                    return false;
                }
                else
                {
                    if (bmp.Width == bmp.Height)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        //获取资源包列表Call:资源包下所有资源包的列表
        public static MCRESPACK[] GetResourcePack(MCGAMECLIENT _game)
        {
            // A missing folder yields null, while a folder with no files yields an empty array.
            if (!Directory.Exists(_game.MinecraftRunPath + "\\resourcepacks"))
            {
                return null;
            }

            ArrayList _ret = new ArrayList();
            // Only files directly inside the folder are listed; subfolders are not.
            String[] list = System.IO.Directory.GetFiles(_game.MinecraftRunPath + "\\resourcepacks", "*.*");
            foreach (String _str in list)
            {
                // GetResourcePackType returns null only when the file no longer exists. Every
                // other listed file, zip or not, becomes an entry.
                MCRESPACK _p = GetResourcePackType(_str);
                if (_p != null)
                {
                    _ret.Add(_p);
                }
            }

            return (MCRESPACK[])_ret.ToArray(typeof(MCRESPACK));
        }

        //获取一个资源包的Bitmap图片并返回Stream
        public static Stream GetResourcePackImageStream(String _file)
        {
            try
            {
                String save_path = Base.App.AppDataPath + @"\mcres\";
                // The cache key is the file name without its extension, so names that differ only
                // in extension share one entry. The cached bytes are the raw PNG despite the
                // ".jpg" extension.
                String save_file = Base.App.AppDataPath + @"\mcres\" + System.IO.Path.GetFileNameWithoutExtension(_file) + ".jpg";
                Stream stream = null;

                if (File.Exists(save_file))
                {
                    // The cached bytes are read fully into memory, so the cache file is not held
                    // open.
                    stream = new MemoryStream(File.ReadAllBytes(save_file));
                    stream.Seek(0, System.IO.SeekOrigin.Begin);
                }
                else
                {
                    if (File.Exists(_file))
                    {
                        stream = SharpZip.UnZipFileStream(_file, "pack.png");
                        stream.Seek(0, System.IO.SeekOrigin.Begin);

                        if (!System.IO.Directory.Exists(save_path))
                        {
                            System.IO.Directory.CreateDirectory(save_path);
                        }

                        StreamWriter writer = new StreamWriter(save_file);
                        stream.CopyTo(writer.BaseStream);
                        // Rewinds after copying into the cache so the caller reads the icon from
                        // the start.
                        stream.Seek(0, System.IO.SeekOrigin.Begin);
                        writer.Flush();
                        writer.Close();
                    }
                    else
                    {
                        return null;
                    }
                }
                // The caller owns the returned stream and must close it.
                return stream;
            }
            catch (Exception)
            {
                // Any exception yields null, the same result as a missing file.
                return null;
            }
        }

        //获取一个资源包的Bitmap图片
        public static System.Windows.Media.ImageSource GetResourcePackImage(String _file)
        {
            Stream _stream = GetResourcePackImageStream(_file);
            if (_stream == null)
            {
                return null;
            }

            // WPF decodes the icon stream; a null stream gives a null image.
            return new ImageSourceConverter().ConvertFrom(_stream) as ImageSource;
        }

        //获取一个资源包的类型
        public static MCRESPACK GetResourcePackType(String _file)
        {
            try
            {
                // Only a missing file gives null here; any later failure still returns an entry.
                if (!System.IO.File.Exists(_file))
                    return null;

                String save_path = Base.App.AppDataPath + @"\mcres\";
                String save_file = Base.App.AppDataPath + @"\mcres\" + System.IO.Path.GetFileNameWithoutExtension(_file) + ".jpg";
                Stream stream = null;

                if (File.Exists(save_file))
                {
                    stream = new MemoryStream(File.ReadAllBytes(save_file));
                    stream.Seek(0, System.IO.SeekOrigin.Begin);
                }
                else
                {
                    // No existence check is needed on this path because the file was checked
                    // above. The rest mirrors GetResourcePackImageStream.
                    stream = SharpZip.UnZipFileStream(_file, "pack.png");
                    stream.Seek(0, System.IO.SeekOrigin.Begin);

                    if (!System.IO.Directory.Exists(save_path))
                    {
                        System.IO.Directory.CreateDirectory(save_path);
                    }

                    StreamWriter writer = new StreamWriter(save_file);
                    stream.CopyTo(writer.BaseStream);
                    stream.Seek(0, System.IO.SeekOrigin.Begin);
                    writer.Flush();
                    writer.Close();
                }

                ImageSource _source = new ImageSourceConverter().ConvertFrom(stream) as ImageSource;

                // show_name drops the extension, so "Pack.zip" is shown as "Pack".
                return new MCRESPACK() { file_name_full = _file, file_name = System.IO.Path.GetFileName(_file), show_name = System.IO.Path.GetFileNameWithoutExtension(_file), image = _source };
            }
            catch (Exception)
            {
                // Any failure still returns an entry with the same names but no image, so the pack
                // stays in the list.
                return new MCRESPACK() { file_name_full = _file, file_name = System.IO.Path.GetFileName(_file), show_name = System.IO.Path.GetFileNameWithoutExtension(_file), image = null };
            }
        }
    }
}
