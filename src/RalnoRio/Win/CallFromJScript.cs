/*
 * COM-visible bridge that page script calls once the page has loaded. It walks every tracked game
 * client and marks the web download script state Complete for each client that has a non-empty id.
 */
using Base;
using RalnoRio.MinecraftBase;

namespace RalnoRio.Win
{
    [System.Runtime.InteropServices.ComVisibleAttribute(true)]
    public class CallFromJScript
    {

        public void PageLoaded()
        {
            foreach (MCGAMECLIENT client in SearchGame.m_mc_client_list)
            {
                if (client != null)
                {
                    if (string.IsNullOrEmpty(client.RalnoRioId) == false)
                    {
                        // int.Parse throws on an id that is not a whole number, which ends the
                        // loop before the remaining clients are marked.
                        MCDownloadClient.SetWebDownloadJScriptState(WebDownloadJScriptState.Complete, int.Parse(client.RalnoRioId), "");
                    }
                }
            }

        }

    }
}
