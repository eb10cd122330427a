using Newtonsoft.Json.Linq;
using System.IO;

namespace Base
{
    /// <summary>
    /// 读取一个版本目录(.minecraft/versions/名称)里的客户端信息
    /// </summary>
    class GetGameClientData
    {
        //版本目录
        private string m_path;

        public GetGameClientData(string _path)
        {
            m_path = _path;
        }

        /// <summary>
        /// 目录中没有可读的 名称.json 时返回 null
        /// </summary>
        public MCGAMECLIENT GetGameClientMCStruct()
        {
            string name = Path.GetFileName(m_path);
            string json_file = Path.Combine(m_path, name + ".json");
            JObject json = EasyJson.GetJson(json_file);
            if (json == null)
                return null;

            MCGAMECLIENT game = new MCGAMECLIENT();
            game.MinecraftJarPath = m_path;
            game.MinecraftJsonFile = json_file;
            game.MinecraftJarFile = Path.Combine(m_path, name + ".jar");

            //启动器保存的名称(EditClienName 写入)，没有就用目录名
            JObject client_json = EasyJson.GetJson(Path.Combine(m_path, "RalnoRioClient.json"));
            string ralnorio_name = EasyJson.GetString(client_json, "ralnorio_name");
            game.MinecraftName = ralnorio_name == "" ? name : ralnorio_name;

            game.MinecraftId = EasyJson.GetString(json, "id");
            game.MinecraftType = EasyJson.GetString(json, "type");

            //游戏版本: inheritsFrom，其次 jar，最后 id
            game.MinecraftGameVersion = EasyJson.GetString(json, "inheritsFrom");
            if (game.MinecraftGameVersion == "")
                game.MinecraftGameVersion = EasyJson.GetString(json, "jar");
            if (game.MinecraftGameVersion == "")
                game.MinecraftGameVersion = game.MinecraftId;
            game.MinecraftForge = IsForge(json);

            //资源索引和 Java 版本缺失时，和 StartMinecraft.ReadJson 一样取继承版本的
            string versions_path = Directory.GetParent(m_path).FullName;
            string assets = EasyJson.GetString(json, "assets");
            JToken java = json["javaVersion"];
            JObject parent = json;
            while ((assets == "" || java == null) && EasyJson.GetString(parent, "inheritsFrom") != "")
            {
                string inherits = EasyJson.GetString(parent, "inheritsFrom");
                parent = EasyJson.GetJson(Path.Combine(versions_path, inherits, inherits + ".json"));
                if (parent == null)
                    break;
                if (assets == "")
                    assets = EasyJson.GetString(parent, "assets");
                if (java == null)
                    java = parent["javaVersion"];
            }
            game.MinecraftAssets = assets;
            //旧版: MCIndexes 读取 legacy.json 的版本
            game.MinecraftOldVersion = assets == "" || assets == "legacy";
            if (java != null && java["majorVersion"] != null)
            {
                //JAVA_VER.ver 的写法: 8 及以前为 1.8，之后为 17
                int major = (int)java["majorVersion"];
                game.MinecraftJaveVersion = new JArray(major <= 8 ? "1." + major : major.ToString());
            }

            //游戏目录: 版本目录往上两级，StartMinecraft 在此运行
            game.MinecraftPath = Directory.GetParent(m_path).Parent.FullName;
            game.MinecraftAssetsPath = "/assets";
            game.MinecraftAssetsPathFull = game.MinecraftPath + game.MinecraftAssetsPath;
            //启动器的客户端 id 和独立游戏目录，同样记在 RalnoRioClient.json，没有就为空、不独立
            game.RalnoRioId = EasyJson.GetString(client_json, "ralnorio_id");
            game.MinecraftIndependent = EasyJson.CheckJsonKey(client_json, "ralnorio_independent", JTokenType.Boolean) && (bool)client_json["ralnorio_independent"];
            game.MinecraftRunPath = game.MinecraftIndependent ? m_path : game.MinecraftPath;
            game.MinecraftModPath = Path.Combine(game.MinecraftRunPath, "mods");
            game.MinecraftModCount = CheckModCount(game.MinecraftModPath);
            game.MinecraftResPackCount = CheckModCount(Path.Combine(game.MinecraftRunPath, "resourcepacks"));
            string saves = Path.Combine(game.MinecraftRunPath, "saves");
            game.MinecraftWorldCount = Directory.Exists(saves) ? Directory.GetDirectories(saves).Length : 0;
            return game;
        }

        /// <summary>
        /// 目录中的文件数量，目录不存在时为 0
        /// </summary>
        public static int CheckModCount(string _folder)
        {
            return MCFile.GetDirectoryFileCount(_folder);
        }

        //依赖中有 Forge，或 mainClass 是 Forge 的启动类(modlauncher)
        private static bool IsForge(JObject _json)
        {
            if (EasyJson.GetString(_json, "mainClass").StartsWith("cpw.mods."))
                return true;
            JArray libraries = _json["libraries"] as JArray;
            if (libraries != null)
            {
                foreach (JToken item in libraries)
                {
                    string lib_name = (string)item["name"];
                    if (lib_name != null && lib_name.StartsWith("net.minecraftforge:"))
                        return true;
                }
            }
            return false;
        }
    }
}
