// Stand-in for Photon PUN (views and RPCs): PhotonView, PunRPC, PhotonTargets, PhotonStream and PhotonMessageInfo.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

[AttributeUsage(AttributeTargets.Method)]
public sealed class PunRPC : Attribute { }

/// <summary>Empty: the code only passes it along.</summary>
public struct PhotonMessageInfo { }

/// <summary>The stand-in serialises no view (one client), so none is made; it keeps its order.</summary>
public class PhotonStream
{
    private readonly Queue<object> data = new Queue<object>();

    public bool isWriting { get; private set; }

    public void SendNext(object obj) => data.Enqueue(obj);
    public object ReceiveNext() => data.Dequeue();
}

public class PhotonView : MonoBehaviour
{
    /// <summary>Set by the host for a view placed in a scene, by PhotonNetwork.Instantiate otherwise.</summary>
    public int viewID;

    /// <summary>The owner's actor ID; 0 for a view placed in the scene.</summary>
    public int ownerId;

    /// <summary>The owner, or the room's master for a scene view.</summary>
    public PhotonPlayer owner => PhotonNetwork.playerList.FirstOrDefault(p => ownerId == 0 ? p.IsMasterClient : p.ID == ownerId);
    public bool isMine => ownerId == 0 ? PhotonNetwork.isMasterClient : ownerId == PhotonNetwork.player.ID;

    /// <summary>Runs the [PunRPC] method at once when the targets include this client; remote clients are not simulated.</summary>
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        bool local = target == PhotonTargets.MasterClient ? PhotonNetwork.isMasterClient
            : target != PhotonTargets.Others && target != PhotonTargets.OthersBuffered;
        if (!local)
        {
            return;
        }
        object[] args = parameters ?? new object[0];
        bool found = false;
        foreach (MonoBehaviour component in GetComponents<MonoBehaviour>())
        {
            MethodInfo method = FindRpc(component.GetType(), methodName, args.Length);
            if (method == null)
            {
                continue;
            }
            found = true;
            try
            {
                method.Invoke(component, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
        if (!found)
        {
            Debug.LogError("PhotonView with ID " + viewID + ": no [PunRPC] method '" + methodName + "' taking " + args.Length
                + " parameters on '" + name + "'.");
        }
    }

    private static MethodInfo FindRpc(Type type, string methodName, int parameterCount)
    {
        for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            MethodInfo method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                .FirstOrDefault(m => m.Name == methodName && m.IsDefined(typeof(PunRPC), false) && m.GetParameters().Length == parameterCount);
            if (method != null)
            {
                return method;
            }
        }
        return null;
    }
}
