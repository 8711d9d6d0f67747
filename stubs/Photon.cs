// Stand-in for Photon's client (PUN, classic API) and its game server: one client and the server's rooms, in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;

namespace ExitGames.Client.Photon {
    public class Hashtable : Dictionary<object, object> {
    }
}

namespace Photon {
    public class MonoBehaviour : UnityEngine.MonoBehaviour {
        public PhotonView photonView => GetComponent<PhotonView>();
    }

    public class PunBehaviour : MonoBehaviour {
        public virtual void OnConnectedToPhoton() { }
        public virtual void OnFailedToConnectToPhoton(DisconnectCause cause) { }
        public virtual void OnDisconnectedFromPhoton() { }
        public virtual void OnCustomAuthenticationFailed(string debugMessage) { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnReceivedRoomListUpdate() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg) { }
    }
}

public class ServerSettings {
    public enum HostingOption { NotSet, PhotonCloud, OfflineMode }

    public HostingOption HostType = HostingOption.PhotonCloud;
}

public enum DisconnectCause { ExceptionOnConnect }

public enum PhotonTargets { All }

public class PunRPC : Attribute {
}

public class PhotonPlayer {
    public Hashtable customProperties = new Hashtable();
}

public class RoomInfo {
    public string name;
    public int playerCount, maxPlayers;
    public bool open = true, visible = true;
    public Hashtable customProperties = new Hashtable();
}

public class RoomOptions {
    public byte maxPlayers;
    public bool isOpen = true, isVisible = true;
    public Hashtable customRoomProperties = new Hashtable();
}

public class TypedLobby {
    public static TypedLobby Default = new TypedLobby();
}

public class PhotonMessageInfo {
}

public class PhotonStream {
    public bool isWriting;
    public Queue<object> data = new Queue<object>();

    public void SendNext(object obj) => data.Enqueue(obj);

    public object ReceiveNext() => data.Dequeue();
}

public class PhotonView : UnityEngine.MonoBehaviour {
    public PhotonPlayer owner = PhotonNetwork.player;
    public bool isMine => owner == PhotonNetwork.player;

    /// <summary>
    /// Calls the first matching [PunRPC] method on this object at once and ignores the target; real
    /// PUN also sends the call to other clients for PhotonTargets.All.
    /// </summary>
    public void RPC(string methodName, PhotonTargets target, params object[] parameters) {
        var call = gameObject.components.SelectMany(c => c.GetType().GetMethods().Select(m => (c, m)))
            .FirstOrDefault(x => x.m.Name == methodName && x.m.IsDefined(typeof(PunRPC), true) && x.m.GetParameters().Length == parameters.Length);
        if (call.m == null) {
            Debug.Log("Error: no RPC " + methodName + " for " + parameters.Length + " parameters");
        } else {
            call.m.Invoke(call.c, parameters);
        }
    }
}

public class PhotonHandler : UnityEngine.MonoBehaviour {
    void Update() {
        while (PhotonNetwork.answers.Count > 0) {
            PhotonNetwork.answers.Dequeue()();
        }
    }
}

public static class PhotonNetwork {
    public static ServerSettings PhotonServerSettings = new ServerSettings();
    public static PhotonPlayer player = new PhotonPlayer();
    public static bool connected, isMasterClient;
    public static RoomInfo room;
    internal static List<RoomInfo> rooms = new List<RoomInfo>();
    internal static Queue<Action> answers = new Queue<Action>();

    static PhotonNetwork() => new GameObject("PhotonMono").AddComponent<PhotonHandler>();

    static void Answer(string methodName, params object[] args) {
        answers.Enqueue(() => GameObject.all.ToList().ForEach(g => g.SendMessage(methodName, args)));
    }

    public static void ConnectUsingSettings(string gameVersion) {
        connected = PhotonServerSettings.HostType != ServerSettings.HostingOption.NotSet;
        if (connected) {
            Answer("OnConnectedToPhoton");
        } else {
            Answer("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
        }
    }

    public static void Disconnect() {
        connected = false;
        Answer("OnDisconnectedFromPhoton");
    }

    public static void JoinLobby() {
        Answer("OnJoinedLobby");
        Answer("OnReceivedRoomListUpdate");
    }

    internal static void AddRoom(RoomInfo r) {
        rooms.Add(r);
        Answer("OnReceivedRoomListUpdate");
    }

    public static RoomInfo[] GetRoomList() => rooms.Where(r => r.visible).ToArray();

    /// <summary>
    /// Accepts a name already in use and sends no OnCreatedRoom, unlike PUN, which fails on a taken
    /// name and calls OnCreatedRoom before OnJoinedRoom.
    /// </summary>
    public static void CreateRoom(string roomName, RoomOptions options, TypedLobby typedLobby) {
        rooms.Add(new RoomInfo { name = roomName ?? Guid.NewGuid().ToString("N"), maxPlayers = options.maxPlayers, open = options.isOpen, visible = options.isVisible, customProperties = options.customRoomProperties });
        Enter(rooms.Last(), true);
    }

    /// <summary>
    /// A missing, closed or full room is ignored here, while PUN reports it through
    /// OnPhotonJoinRoomFailed.
    /// </summary>
    public static void JoinRoom(string roomName) {
        var r = rooms.Find(x => x.name == roomName && x.open && x.playerCount < x.maxPlayers);
        if (r != null) {
            Enter(r, false);
        }
    }

    public static void JoinRandomRoom() {
        var r = rooms.Find(x => x.open && x.visible && x.playerCount < x.maxPlayers);
        if (r == null) {
            Answer("OnPhotonRandomJoinFailed", new object[] { new object[] { 32760, "No match found" } });
        } else {
            Enter(r, false);
        }
    }

    static void Enter(RoomInfo r, bool master) {
        r.playerCount++;
        room = r;
        isMasterClient = master;
        Answer("OnJoinedRoom");
    }

    public static void Destroy(GameObject go) => UnityEngine.Object.Destroy(go);
}
