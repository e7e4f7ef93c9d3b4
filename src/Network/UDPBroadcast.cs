using UnityEngine;
using System.Net.Sockets;
using System;
using System.Text;
using System.Net;

/// <summary>
/// The host sends its IP to BROADCAST_PORT every second, and the client listens on the same port.
/// </summary>
public class UDPBroadcast
{
	public string ipReceived;
	private UdpClient sender;
	private UdpClient receiver;

	public UDPBroadcast(Net net_) {
        this.ipReceived = string.Empty;
		StopUDPClient();
	}

	/// <summary>
	/// This method must be started if you expect a connection from a remote device (to connect during a game).
	/// Now, the opponent will receive your IP every second
	/// </summary>
	public void StartBroadcastingIP() {
        this.sender = new UdpClient(Net.BROADCAST_PORT, AddressFamily.InterNetwork);
		this.sender.EnableBroadcast = true; // also for a network's own broadcast address, not only IPAddress.Broadcast
		// the setting WW2T_BROADCAST_ADDRESS points the broadcast at another network (e.g. a test network)
		string address = Environment.GetEnvironmentVariable("WW2T_BROADCAST_ADDRESS");
		// If the variable is unset or empty, the global broadcast address is used. A set value
		// must parse as an IP address, or IPAddress.Parse throws.
		IPEndPoint ep = new IPEndPoint(string.IsNullOrEmpty(address) ? IPAddress.Broadcast : IPAddress.Parse(address), Net.BROADCAST_PORT);
		this.sender.Connect(ep);
	}

	public void BroadcastIP() {
		// No datagram is sent while the device has no address.
		string msg = Network.player.ipAddress.ToString();
		if (msg != string.Empty) {
			// ASCII uses one byte per character, so msg.Length is the byte count.
			this.sender.Send(Encoding.ASCII.GetBytes(msg), msg.Length);
		}
	}

	/// <summary>
	/// Closes the udp sender and receiver
	/// </summary>
	public void StopUDPClient() {
		if (this.sender != null) {
			try {
				this.sender.Close();
			}
			catch (System.Exception ex) {
				Debug.Log("Could not close udp client: " + ex.ToString());
			}
			this.sender = null;
		}
		if (this.receiver != null) {
			try {
				this.receiver.Close();
			}
			catch (System.Exception ex) {
				Debug.Log("Could not close udp client: " + ex.ToString());
			}
			this.receiver = null;
		}
	}

	/// <summary>
	/// This method must be invoked if you want to wait for a remote game going to start (to connect during a game)
	/// This method is required for the client to find out the masters IP
	/// </summary>
	public void StartReceivingIP() {
        this.ipReceived = string.Empty;
		try {
			// The null check keeps repeated calls from binding the port twice.
			if (this.receiver == null) {
				this.receiver = new UdpClient(Net.BROADCAST_PORT);
				this.receiver.BeginReceive(new AsyncCallback(ReceiveData), null);
			}
		}
		catch (SocketException ex) {
			Debug.Log(ex.Message);
		}
	}

	/// <summary>
	/// Called when udp packets receive a result
	/// </summary>
	/// <param name="result">Result.</param>
	private void ReceiveData(IAsyncResult result) {
        // EndReceive overwrites this with the sender's endpoint.
        IPEndPoint receivedIPEndPoint = new IPEndPoint(IPAddress.Any, Net.BROADCAST_PORT);
        byte[] receivedBytes;
        try {
        if (this.receiver != null) {
    		receivedBytes = receiver.EndReceive(result, ref receivedIPEndPoint);
        }
        else {
            return;
        }
		// The socket is re-armed before the result is stored, so later broadcasts keep arriving.
		// ipReceived always holds the latest one.
		this.receiver.BeginReceive(new AsyncCallback(ReceiveData), null); // request the next datagram
        }
        catch (System.Exception) { // the receiver was closed (StopUDPClient) while it waited for a datagram
            return;
        }

        // This is written on a thread-pool callback and read by Net.Update.
        this.ipReceived = Encoding.ASCII.GetString(receivedBytes); // IP from the master
	}

	/// <summary>
	/// Stops the UDP client when Android is reactivated from background ...
	/// </summary>
	void OnDisable() {
        StopUDPClient();
	}
}
