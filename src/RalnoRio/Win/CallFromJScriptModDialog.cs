/*
 * COM-visible bridge that the mod download dialog attaches for page script. On PageLoaded it marks
 * the web download script state Complete for each current mod that has a non-empty numeric id.
 */
using Base;
using Mods;
using System.Windows;
using System.Windows.Controls;

namespace RalnoRio.Win
{
    [System.Runtime.InteropServices.ComVisibleAttribute(true)]
    public class CallFromJScriptModDialog
    {

        public void PageLoaded()
        {
            foreach (MCMOD mod in MCMods.m_now_mods)
            {
                if (mod != null)
                {
                    if (string.IsNullOrEmpty(mod.Mod_NumId) == false)
                    {
                        // int.Parse throws on a Mod_NumId that is not a whole number, which stops
                        // the remaining mods from being marked.
                        MCDownloadMod.SetWebDownloadJScriptState(WebDownloadJScriptState.Complete, int.Parse(mod.Mod_NumId), "");
                    }
                }
            }

        }

    }
}
