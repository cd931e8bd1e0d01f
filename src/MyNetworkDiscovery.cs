/*
 * On the first LAN broadcast heard, stops any active client, points NetworkManager at the sender's
 * address and connects as a client. The Globals flag then makes later broadcasts be ignored while
 * it stays true.
 */
using UnityEngine;
using UnityEngine.Networking;

public class MyNetworkDiscovery : NetworkDiscovery {

    public override void OnReceivedBroadcast(string fromAddress, string data) {

        if (!Globals.g_ReceivedBroadCastMsgFlag) {
            base.OnReceivedBroadcast(fromAddress, data);

            Globals.g_ReceivedBroadCastMsgFlag = true ;

            if (NetworkClient.active) {
                NetworkManager.singleton.StopClient();
            }

            // fromAddress is use for client and server is local server
            NetworkManager.singleton.networkAddress = fromAddress;
            NetworkManager.singleton.StartClient();

            Globals.g_ServerFlag = false;
        }
    }
}
