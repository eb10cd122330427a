/*
 * Holds the settings and counts of one Minecraft game install as plain properties over private
 * fields, for code that fills them in and for WPF data binding. Each property reads and writes its
 * own backing field with no checks or conversion. Only MinecraftResPackCount and MinecraftModPath
 * raise PropertyChanged when set, so a binding sees later changes to those two alone; the others
 * show whatever they held when the binding last read them. The smaller MCGAMECLIENTEX holds one
 * index file name and is not related to MCGAMECLIENT.
 */
using Newtonsoft.Json.Linq;
using System;
using System.ComponentModel;
using System.Windows.Controls;

namespace Base
{
    public class MCGAMECLIENT : INotifyPropertyChanged
    {
        /// <summary>
        /// Sets nothing, so until callers assign them the string fields and the JArray are null,
        /// the ints are 0 and the bools are false.
        /// </summary>
        public MCGAMECLIENT()
        {
        }

        //游戏名
        private string mcname;

        //索引名
        private string mcassets;

        //索引路径
        private string mcassetspath;

        //索引完整路径
        private string mcassetspathfull;

        //引用说明
        private string mcdescription;

        //游戏ID
        private string mcid;

        //已安装MOD数量
        private int mcmodcount;

        //JAR路径
        private string mcjarpath;

        //游戏路径
        private string mcpath;

        //游戏JSON文件
        private string mcjsonfile;

        //JAR包文件
        private string mcjarfile;

        //判断游戏是否为老版本
        private bool mcoldversion;

        //游戏独立
        private bool mcindependent;

        //Java Version
        private JArray mcjaveversion;

        //ELF ID
        private string mcelfid;

        //启动器游戏本体目录，即运行启动器时的游戏目录
        private string mcrunpath;

        /// <summary>
        /// 启动器游戏类型
        /// </summary>
        private string mctype;

        /// <summary>
        /// 载入器
        /// </summary>
        private bool mcforge;

        /// <summary>
        /// 游戏版本
        /// </summary>
        private string mcgameversion;

        /// <summary>
        /// 游戏服务器
        /// </summary>
        private string mcserver;

        /// <summary>
        /// Only the two setters that call Invoke raise this event. Handlers get the property name
        /// as a string, which a WPF binding matches against the property it watches.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public string MinecraftName
        {
            get
            {
                return this.mcname;
            }
            set
            {
                this.mcname = value;
            }
        }
        public string MinecraftAssets
        {
            get
            {
                return this.mcassets;
            }
            set
            {
                this.mcassets = value;
            }
        }
        public string MinecraftAssetsPath
        {
            get
            {
                return this.mcassetspath;
            }
            set
            {
                this.mcassetspath = value;
            }
        }
        public string MinecraftAssetsPathFull
        {
            get
            {
                return this.mcassetspathfull;
            }
            set
            {
                this.mcassetspathfull = value;
            }
        }
        public string MinecraftDescription
        {
            get
            {
                return this.mcdescription;
            }
            set
            {
                this.mcdescription = value;
            }
        }
        public string MinecraftId
        {
            get
            {
                return this.mcid;
            }
            set
            {
                this.mcid = value;
            }
        }
        /// <summary>
        /// Takes any int, negative ones included, and does not recount mods from disk.
        /// </summary>
        public int MinecraftModCount
        {
            get
            {
                return this.mcmodcount;
            }
            set
            {
                this.mcmodcount = value;
            }
        }
        public string MinecraftJarPath
        {
            get
            {
                return this.mcjarpath;
            }
            set
            {
                this.mcjarpath = value;
            }
        }
        public string MinecraftPath
        {
            get
            {
                return this.mcpath;
            }
            set
            {
                this.mcpath = value;
            }
        }
        public string MinecraftJsonFile
        {
            get
            {
                return this.mcjsonfile;
            }
            set
            {
                this.mcjsonfile = value;
            }
        }
        public string MinecraftJarFile
        {
            get
            {
                return this.mcjarfile;
            }
            set
            {
                this.mcjarfile = value;
            }
        }
        /// <summary>
        /// Defaults to false until set, so an instance that was never filled in reads as a newer
        /// version.
        /// </summary>
        public bool MinecraftOldVersion
        {
            get
            {
                return this.mcoldversion;
            }
            set
            {
                this.mcoldversion = value;
            }
        }
        public bool MinecraftIndependent
        {
            get
            {
                return this.mcindependent;
            }
            set
            {
                this.mcindependent = value;
            }
        }
        /// <summary>
        /// Stores the JArray reference it is given, so a change to that array through any other
        /// reference also shows up here.
        /// </summary>
        public JArray MinecraftJaveVersion
        {
            get
            {
                return this.mcjaveversion;
            }
            set
            {
                this.mcjaveversion = value;
            }
        }
        /// <summary>
        /// Reads and writes the mcelfid field and raises no change event.
        /// </summary>
        public string RalnoRioId
        {
            get
            {
                return this.mcelfid;
            }
            set
            {
                this.mcelfid = value;
            }
        }
        /// <summary>
        /// Kept apart from MinecraftPath: setting one never updates the other.
        /// </summary>
        public string MinecraftRunPath
        {
            get
            {
                return this.mcrunpath;
            }
            set
            {
                this.mcrunpath = value;
            }
        }

        public string MinecraftType
        {
            get
            {
                return this.mctype;
            }
            set
            {
                this.mctype = value;
            }
        }

        /// <summary>
        /// A plain flag that defaults to false; nothing here checks the install to see if it
        /// matches.
        /// </summary>
        public bool MinecraftForge
        {
            get
            {
                return this.mcforge;
            }
            set
            {
                this.mcforge = value;
            }
        }
        public string MinecraftGameVersion
        {
            get
            {
                return this.mcgameversion;
            }
            set
            {
                this.mcgameversion = value;
            }
        }

        public string MinecraftServer
        {
            get
            {
                return this.mcserver;
            }
            set
            {
                this.mcserver = value;
            }
        }
        private int _MinecraftResPackCount;
        /// <summary>
        /// Raises PropertyChanged on every assignment, even when the new value equals the old one,
        /// so bound controls refresh each time.
        /// </summary>
        public int MinecraftResPackCount
        {
            get
            {
                return this._MinecraftResPackCount;
            }
            set
            {
                this._MinecraftResPackCount = value;
                // The ?. skips the call when no handler is attached. The literal name must match
                // the property name exactly or bindings ignore the event;
                // nameof(MinecraftResPackCount) would keep the two in step after a rename.
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("MinecraftResPackCount"));
            }
        }
        private string _MinecraftModPath;
        /// <summary>
        /// Works like MinecraftResPackCount: every set stores the value, then notifies with the
        /// name "MinecraftModPath".
        /// </summary>
        public string MinecraftModPath
        {
            get
            {
                return this._MinecraftModPath;
            }
            set
            {
                this._MinecraftModPath = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("MinecraftModPath"));
            }
        }
        private int _MinecraftWorldCount;
        /// <summary>
        /// Unlike the two properties above, setting this raises no event, so a bound view keeps the
        /// count it read last.
        /// </summary>
        public int MinecraftWorldCount
        {
            get
            {
                return this._MinecraftWorldCount;
            }
            set
            {
                this._MinecraftWorldCount = value;
            }
        }
    }
    /// <summary>
    /// Has no access modifier, so it is internal to its assembly. It holds one file name with no
    /// change notification.
    /// </summary>
    class MCGAMECLIENTEX
    {
        private string _Index_File_FullName;

        public string IndexFileFullName
        {
            get
            {
                return _Index_File_FullName;
            }

            set
            {
                _Index_File_FullName = value;
            }
        }
    }
}
