/*
 * COM-visible bridge that page script calls once the page has loaded. It walks the current mod
 * list and marks the web download script state Complete for each mod that has a non-empty numeric
 * id.
 */
using Base;
using Mods;
using System.Windows;
using System.Windows.Controls;

namespace RalnoRio.Win
{
    [System.Runtime.InteropServices.ComVisibleAttribute(true)]
    public class CallFromJScriptMod
    {

        public void PageLoaded()
        {
            foreach (MCMOD mod in MCMods.m_now_mods)
            {
                if (mod != null)
                {
                    if (string.IsNullOrEmpty(mod.Mod_NumId) == false)
                    {
                        // int.Parse throws on a Mod_NumId that is not a whole number, which ends
                        // the loop before the remaining mods are marked.
                        MCDownloadMod.SetWebDownloadJScriptState(WebDownloadJScriptState.Complete, int.Parse(mod.Mod_NumId), "");
                    }
                }
            }

        }

    }
}
