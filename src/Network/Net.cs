using UnityEngine;
using System.Net.Sockets;

/// <summary>
/// This class handles all network connections, either udp or tcp
/// </summary>
public class Net : Photon.PunBehaviour
{
	public GameObject unityNetSyncPrefab;
	public GameObject photonNetSyncPrefab;

	private Game game;
	private UDPBroadcast udpBroadcoast;

	public NetSync netSync;

	private bool isInitialized;

	public bool isConnectedToOtherPlayer;
	public bool isOnline;
	static public bool DONT_SEND_OVER_NETWORK;

	static int SEND_RATE = 2;
	static public int BROADCAST_PORT = 11111;
	static public int GAME_PORT = 22222;

	private string password;

	public string photonRoomID;
	public bool isHost; // true if you are master client

	public void Initialize(Game game_)
	{
		game = game_;
		// Disable automatically joining the lobby
		PhotonNetwork.autoJoinLobby = false;
		udpBroadcoast = new UDPBroadcast(this);
		isInitialized = true;
	}

	public void SetNetSync(NetSync netSync_)
	{
		netSync = netSync_;
	}

	void Update()
	{
		if (isInitialized) 
		{
			// The socket callback only stores the address. Unity's Network API is called from
			// here, on the main thread.
			if (udpBroadcoast.ipReceived != string.Empty)
			{
				// Connect to server
				string addrServer = udpBroadcoast.ipReceived;
				// Cleared before connecting so each received datagram triggers at most one connect
				// attempt.
				udpBroadcoast.ipReceived = string.Empty;
				StartClient(addrServer);
			}
		}
	}

	public void StartBroadcastingIP()
	{
		isHost = true;
		isOnline = true;
		isConnectedToOtherPlayer = false;
		udpBroadcoast.StartBroadcastingIP();
		// The first call comes after one second, then every second until CancelInvoke. The string
		// must match the method name.
		InvokeRepeating("BroadcastIP", 1.0f, 1.0f); // roughly once per second

		ShowConnectionDialog ();
	}

	private void ShowConnectionDialog()
	{
		game.vM.ShowDialog ("Waiting for other player to join...",
			"Please wait while network connection is being established. Your opponent has not joined yet or network connection was lost before.",
			new string[] { "OK" },
			new ViewManager.DialogCallbackDelegate[] { CancelConnectionDialog },
			25,
			TextAnchor.MiddleCenter);
	}

	private void CancelConnectionDialog(int id)
	{
		game.vM.CancelDialog ();
	}

	private void BroadcastIP()
	{
		game.vM.Log("Waiting for other player to join ...");
		udpBroadcoast.BroadcastIP();
	}

	/// <summary>
	/// The client is supposed to call this first and wait in order to get
	/// the masters IP
	/// </summary>
	public void StartReceivingIP(string password_)
	{
		isHost = false;
		isOnline = true;
		isConnectedToOtherPlayer = false;
		password = password_;
		udpBroadcoast.StartReceivingIP();
		game.vM.Log("Waiting for master to start game...");

		ShowConnectionDialog ();
	}

	/// <summary>
	/// For the UnityNetworking
	/// </summary>
	/// <param name="password"></param>
	/// <returns></returns>
	public bool StartServer(string password)
	{
		bool success = true;
		Network.sendRate = SEND_RATE;
		Network.incomingPassword = password;

		// One connection is allowed because the game is for two players. The false argument leaves
		// NAT punchthrough off.
		NetworkConnectionError error = Network.InitializeServer(1, GAME_PORT, false);
		if (error == NetworkConnectionError.NoError) {
			game.vM.Log ("Master started");
		} 
		else {
			success = false;
			game.vM.Log ("Error starting Master: " + error);
		}

		return success;
	}

	/// <summary>
	/// For the UnityNetworking
	/// </summary>
	/// <param name="ip"></param>
	public void StartClient(string ip)
	{
		// password comes from StartReceivingIP. It must equal the host's incomingPassword or Unity
		// refuses the connection.
		NetworkConnectionError error = Network.Connect(ip, GAME_PORT, password); 

		if (error == NetworkConnectionError.NoError) {
			// Try to connect
			game.vM.Log("Connecting to Master...");
		} 
		else {
			game.vM.Log("Error connecting to Master: " + error, Game.LOG_TYPE_ERROR);
		}
	}

	public void StopNetwork()
	{
		isOnline = false;
		isConnectedToOtherPlayer = false;
		// Unity networking is torn down only when it has connections. Photon is handled separately
		// below.
		if (Network.connections.Length > 0) {
			Network.RemoveRPCs(Network.player);
			Network.DestroyPlayerObjects(Network.player);
			Network.Disconnect ();
		}

		if (PhotonNetwork.connected) {
			PhotonNetwork.Disconnect();
		}


		// netSync can be either implementation. Its GameObject is destroyed and the field nulled
		// because OnPlayerConnected and OnJoinedRoom only create a new sync object while netSync
		// is null.
		if (netSync != null) {
			// Areful with type here 
			if (netSync.GetType().IsAssignableFrom(typeof(PhotonNetSync))) {
				try {
					GameObject attachedObject = ((PhotonNetSync)netSync).gameObject;
					if (attachedObject != null) {
						Destroy(attachedObject);
					}
				}
				catch (MissingReferenceException e) {
					// The Unity object behind the reference may already be destroyed. Accessing it
					// then throws MissingReferenceException, which is swallowed here.
					Game.DefNull(e);
				}
			}
			else {
				// Mono behavior must be excplitly destroyed
				GameObject attachedObject = ((UnityNetSync)netSync).gameObject;
				if (attachedObject != null) {
					Destroy(attachedObject);
				}
			}
			netSync = null;
		}
		udpBroadcoast.StopUDPClient();

		if (isHost) {
			CancelInvoke("BroadcastIP"); 
		}
		game.vM.Log ("Network stopped");
	}

	/// <summary>
	/// This is UnityNetworking specific
	/// </summary>
	void OnServerInitialized() {
		game.vM.Log("Master initialized");
	}

	/// <summary>
	/// This message is sent to the master when the other player gets connected
	/// This is UnityNetworking specific.
	/// </summary>
	void OnPlayerConnected(NetworkPlayer player)
	{
		// The order below matters. netSync is instantiated only while it is null, so a rejoin
		// after TestDisconnect creates a fresh one. The start request goes out only when exactly
		// one connection exists, which keeps the game to two players.
		game.vM.CancelDialog ();
		game.vM.Log ("Other player connected, setting up scenario ...");
		Network.RemoveRPCs(player);
		// BroadcastIP is only scheduled on the host. Cancelling it and closing the UDP sockets
		// here stops discovery once one peer has joined, and a reconnect restarts discovery
		// through TestDisconnect.
		CancelInvoke("BroadcastIP");
		udpBroadcoast.StopUDPClient();

		// only for two players, return if more than one game is connected ... 
		if (Network.isServer && (netSync == null)) {
			// Create a prefab with networkview on it
			Network.Instantiate(this.unityNetSyncPrefab, Vector3.zero, Quaternion.identity, 0);
		}

		// Disconnecting newly appearing network objects won't work because then the error message says "Trying to instantiate into a null Group"
		// Reconnecting the network again does not work either because then the game will proceed regardless the new error
		if (Network.connections.Length == 1) {
			// Master client: The allocation of the master client seems to lag behind a while, so checking
			// Network.isServer does not work. Now the hose must explicitely decide which route to take
			netSync.SendRequestStartGamePlay(game.ww2t.scenarioPlayer.syncScenarioWithOtherPlayer, this.isHost);
		}
	}

	void OnConnectedToServer() {
		game.vM.CancelDialog ();
		udpBroadcoast.StopUDPClient();
		game.vM.Log("Connected to Master");
	}

	void OnFailedToConnect() {
		game.vM.Log("Failed to connect to Master", Game.LOG_TYPE_ERROR);
		TestDisconnect(Network.player);
	}

	void OnPlayerDisconnected(NetworkPlayer player) {
		TestDisconnect(player);
	}

	void OnDisconnectedFromServer(NetworkDisconnection nD) {
		TestDisconnect(Network.player);
	}

	private void TestDisconnect(NetworkPlayer player) {
		game.vM.CancelDialog ();
		// This flag is set only after the ready handshake completes. The guard makes teardown run
		// once even when several disconnect callbacks arrive. A failed connect before the
		// handshake only closes the dialog.
		if (isConnectedToOtherPlayer) {
			isConnectedToOtherPlayer = false;
			Network.RemoveRPCs(player);
			Network.DestroyPlayerObjects(player);
			if (netSync != null) {
				// Mono behavior must be destroyed
				try {
					GameObject attachedObject = ((UnityNetSync)netSync).gameObject;
					if (attachedObject != null) {
						Destroy(attachedObject);
					}
				}
				catch (MissingReferenceException e) {
					Game.DefNull(e);
				}
				netSync = null;
			}

			// Without internet the device stays offline. Otherwise a client listens for the host's
			// IP again with the same password, and a host resumes broadcasting.
			if (Application.internetReachability == NetworkReachability.NotReachable) {
				game.vM.Log ("We lost connection");
				isOnline = false;
			}
			else {
				game.vM.Log ("Client with IP " + player.ipAddress + " disconnected");
				if (Network.isClient) {
					StartReceivingIP(password);
				}
				else {
					StartBroadcastingIP();
				}
			}


			// Refresh map
			Phase phase = game.ww2t.scenarioPlayer.GetCurrentPhase();
			if (phase != null) {
				phase.Refresh();
			}
		}
	}

	public void ConnectToPhoton(string roomID, bool isHost_)
	{
		// With two players already in the room, only the start handshake is repeated, not the
		// connection.
		if (isOnline && (PhotonNetwork.room != null) && (PhotonNetwork.room.playerCount == 2)) {
			// we are already connected
			netSync.SendRequestStartGamePlay(game.ww2t.scenarioPlayer.syncScenarioWithOtherPlayer, this.isHost);
		}
		else {
			photonRoomID = roomID;
			this.isHost = isHost_;

			try {
				// A live connection is closed first, which also nulls netSync, so the master
				// creates a new sync object in OnJoinedRoom. Photon keeps players with different
				// game version strings apart, so both devices must pass the same one.
				if (PhotonNetwork.connectionState == ConnectionState.Connected) {
					StopNetwork ();
				}
				// we must set a game version here, othwerwise it might lead to failed connections
				PhotonNetwork.ConnectUsingSettings ("v0.2.05a");
			}
			catch (SocketException e) {
				game.vM.Log ("Service not reacheable (1)... please try again later", Game.LOG_TYPE_ERROR);
				Game.DefNull (e);
			}
		}
	}

	public override void OnConnectedToMaster()
	{
		base.OnConnectedToMaster();

		// At most two players are allowed. The room is invisible, so it can only be joined by its
		// exact roomID.
		RoomOptions options = new RoomOptions();
		options.maxPlayers = 2;
		options.isVisible = false;
		options.isOpen = true;

		try {
			// does the real networking: join or create a room
			PhotonNetwork.JoinOrCreateRoom (photonRoomID, options, null);
			// This reflects the state right after the request. Joining completes later in
			// OnJoinedRoom.
			isOnline = PhotonNetwork.connectedAndReady;
		}
		catch (SocketException e) {
			game.vM.Log ("Service not reacheable (3)... please try again later", Game.LOG_TYPE_ERROR);
			Game.DefNull (e);
		}
	}

	public override void OnJoinedRoom()
	{
		base.OnJoinedRoom();
		game.vM.Log("Joined room, waiting for other player to connect ...");
		// Only the master client creates the sync object, as a room scene object. The prefab name
		// must match a prefab in a Resources folder.
		if (PhotonNetwork.isMasterClient && (netSync == null)) {
			// Create instance of net sync prefab
			PhotonNetwork.InstantiateSceneObject ("PhotonNetSync", Vector3.zero, Quaternion.identity, 0, new object[1]); // "PhotonNetSync" located in resources folder
		}
	}
		
	public override void OnPhotonPlayerConnected(PhotonPlayer player)
	{
		base.OnPhotonPlayerConnected(player);
		// clear any RPC sent from a previously joined player that is just leaving the room
		PhotonNetwork.RemoveRPCs(player);
		// The start handshake begins only when the room is full.
		if (PhotonNetwork.room.playerCount == 2) {
			// Note: The host is not what he says - the master client says who is master! By checking signup time, who came first: we are only allowing for two players
			netSync.SendRequestStartGamePlay(game.ww2t.scenarioPlayer.syncScenarioWithOtherPlayer, this.isHost);
		}
	}

	public override void OnPhotonPlayerDisconnected(PhotonPlayer player)
	{
		// clear any RPC sent from the leaving player, so he is not taken as an argument in the future
		PhotonNetwork.RemoveRPCs(player);

		if (isConnectedToOtherPlayer) {
			game.vM.Log ("Lost connection to other player, please wait for other player to reconnect");
			isConnectedToOtherPlayer = false;
			isOnline = PhotonNetwork.connectedAndReady;

			// Refresh map
			Phase phase = game.ww2t.scenarioPlayer.GetCurrentPhase();
			if (phase != null) {
				phase.Refresh();
			}
		}
		base.OnPhotonPlayerDisconnected(player);
	}

	public override void OnDisconnectedFromPhoton()
	{
		// This and the failure callbacks below react only while online. isOnline is re-read from
		// Photon rather than simply set to false.
		if (isOnline) {
			game.vM.Log ("Lost network connection, please try to reconnect");
			isConnectedToOtherPlayer = false;
			isOnline = PhotonNetwork.connectedAndReady;

			// Refresh map
			Phase phase = game.ww2t.scenarioPlayer.GetCurrentPhase();
			if (phase != null) {
				phase.Refresh();
			}
		}
		base.OnDisconnectedFromPhoton();
	}

	public override void OnConnectionFail(DisconnectCause cause)
	{
		if (isOnline) {
			game.vM.Log ("Connection failed (1), please try to connect anew " + cause);
			isConnectedToOtherPlayer = false;
			isOnline = PhotonNetwork.connectedAndReady;

			// Refresh map
			Phase phase = game.ww2t.scenarioPlayer.GetCurrentPhase();
			if (phase != null) {
				phase.Refresh();
			}
		}
		base.OnConnectionFail(cause);
	}

	public override void OnFailedToConnectToPhoton(DisconnectCause cause)
	{
		if (isOnline) {
			game.vM.Log ("Connection failed (2), please try later " + cause);
			isConnectedToOtherPlayer = false;
			isOnline = PhotonNetwork.connectedAndReady;

			// Refresh map
			Phase phase = game.ww2t.scenarioPlayer.GetCurrentPhase();
			if (phase != null) {
				phase.Refresh();
			}
		}
		base.OnFailedToConnectToPhoton(cause);
	}
}
