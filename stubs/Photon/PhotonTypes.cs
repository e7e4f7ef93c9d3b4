// Plain stand-ins for Photon PUN's small types, with the members the game uses.
using System;

/// <summary>
/// PUN's PhotonTargets also has All, MasterClient and buffered targets.
/// </summary>
public enum PhotonTargets { Others }

public enum ConnectionState { Disconnected, Connected }

public enum DisconnectCause { DisconnectByServer }

public class PhotonPlayer
{
}

public struct PhotonMessageInfo
{
}

public class RoomOptions
{
	public int maxPlayers;
	public bool isVisible;
	public bool isOpen;
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}
