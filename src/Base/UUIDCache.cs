/*
 * Looks up a player name in usernamecache.json under the game's run path and returns the key whose
 * value matches exactly. If there is no match, or the file can't be read, it returns a new random
 * GUID in 32-hex-digit "N" form.
 */
using Newtonsoft.Json.Linq;
using System;

namespace Base
{
    internal class UUIDCache
    {
        //直接根据玩家名字查询对应的UUID
        public static string GetUUID(MCGAMECLIENT _game, string _user_name)
        {
            JObject root = EasyJson.GetJson(_game.MinecraftRunPath + "\\usernamecache.json");
            if (root == null) { return Guid.NewGuid().ToString("N"); }
            try
            {
                foreach (var item in root)
                {
                    if (item.Value.ToString() == _user_name)//找到了
                    {
                        return item.Key;
                    }
                }

                return Guid.NewGuid().ToString("N");
            }
            catch (Exception ex)
            {
                return Guid.NewGuid().ToString("N");
            }
        }
    }
}
