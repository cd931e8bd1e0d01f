// Stand-in for Photon PUN's PunBehaviour callbacks, PhotonView RPCs and the [PunRPC] attribute.
using System;
using UnityEngine;

namespace Photon
{
    public class PunBehaviour : MonoBehaviour
    {
        public virtual void OnConnectedToMaster() { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnJoinedRoom() { }
    }
}

/// <summary>
/// Real PUN also has All and buffered targets; this stub doesn't.
/// </summary>
public enum PhotonTargets { MasterClient, Others }

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public class PhotonView : MonoBehaviour
{
    public int viewID;

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        PhotonNetwork.sendRpc(viewID, methodName, target, parameters);
    }
}
