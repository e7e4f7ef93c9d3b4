// Plain stand-in for Photon PUN's PhotonNetwork (Photon's cloud can't be had): connecting, joining or creating a
// room and instantiating a scene object work locally, and the callbacks come as PUN sends them, to every
// MonoBehaviour. No second player ever joins the room.
using System;
using System.Reflection;
using UnityEngine;

public class Room
{
	public string name;
	public int playerCount;
}

public static class PhotonNetwork
{
	public static bool autoJoinLobby = true;
	public static ConnectionState connectionState = ConnectionState.Disconnected;
	public static Room room;

	public static bool connected { get { return connectionState == ConnectionState.Connected; } }

	public static bool connectedAndReady { get { return connected; } }

	public static bool isMasterClient { get { return room != null; } }

	public static bool ConnectUsingSettings(string gameVersion)
	{
		connectionState = ConnectionState.Connected;
		Engine.Broadcast("OnConnectedToMaster");
		return true;
	}

	public static void Disconnect()
	{
		if (!connected) return;
		connectionState = ConnectionState.Disconnected;
		room = null;
		Engine.Broadcast("OnDisconnectedFromPhoton");
	}

	public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, object typedLobby)
	{
		room = new Room { name = roomName, playerCount = 1 };
		Engine.Broadcast("OnJoinedRoom");
		return true;
	}

	// The game's prefab of that name (in Unity, a file in a Resources folder) is an object holding the game's
	// component of that name and a PhotonView.
	public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data)
	{
		GameObject go = new GameObject();
		go.name = prefabName;
		go.transform.position = position;
		go.AddComponent<PhotonView>();
		foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
		{
			Type t = a.GetType(prefabName);
			if (t != null && typeof(Component).IsAssignableFrom(t)) go.AddComponent(t);
		}
		Engine.SendMessage(go, "OnPhotonInstantiate", new PhotonMessageInfo());
		return go;
	}

	// No RPC is ever buffered for another player: there is nothing to remove.
	public static void RemoveRPCs(PhotonPlayer player)
	{
	}
}
