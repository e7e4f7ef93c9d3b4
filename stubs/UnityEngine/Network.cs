// Plain stand-in for Unity's legacy networking (Network, NetworkView, [RPC], ...): it does its real work over TCP,
// between two programs (one server, one client, as the game uses it). An RPC goes by method name to the
// MonoBehaviours of the object whose NetworkView has the same view id on the other side; Network.Instantiate makes
// the same object on both sides. What arrives is handled on the main thread, once a frame, and the messages
// (OnServerInitialized, OnPlayerConnected, OnConnectedToServer, ...) are sent to every MonoBehaviour, as Unity does.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// Unity's RPCMode also has Server, All and the buffered modes, but only Others exists here,
    /// and RPC sends to the one peer whatever mode it is given.
    /// </summary>
    public enum RPCMode { Others }

    public enum NetworkConnectionError { NoError, CreateSocketOrThreadException }

    public enum NetworkDisconnection { LostConnection, Disconnected }

    [AttributeUsage(AttributeTargets.Method)]
    public class RPCAttribute : Attribute
    {
    }

    /// <summary>
    /// Unity's NetworkMessageInfo carries the sender, a timestamp and the network view, but this
    /// one carries nothing.
    /// </summary>
    public struct NetworkMessageInfo
    {
    }

    public struct NetworkViewID
    {
        internal int id;
    }

    public struct NetworkPlayer
    {
        public string ipAddress;
    }

    public class NetworkView : Behaviour
    {
        public NetworkViewID viewID;
        internal bool isMine;

        public void RPC(string name, RPCMode mode, params object[] args)
        {
            Network.Send(w =>
            {
                w.Write('R');
                w.Write(viewID.id);
                w.Write(name);
                Network.WriteArgs(w, args);
            });
        }
    }

    public static class Network
    {
        public static int sendRate;
        public static string incomingPassword = "";
        public static bool isServer, isClient;

        static TcpListener listener;
        static TcpClient peer;
        static BinaryWriter writer;
        static NetworkPlayer other;
        static int nextViewID;
        static GameObject pump;
        static readonly ConcurrentQueue<Action> arrived = new ConcurrentQueue<Action>();

        // This machine's address on its network (the first IPv4 address of an interface that is up), as the other
        // program reaches it.
        public static NetworkPlayer player
        {
            get
            {
                foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (ni.OperationalStatus != OperationalStatus.Up || ni.NetworkInterfaceType == NetworkInterfaceType.Loopback) continue;
                    foreach (UnicastIPAddressInformation a in ni.GetIPProperties().UnicastAddresses)
                    {
                        if (a.Address.AddressFamily == AddressFamily.InterNetwork) return new NetworkPlayer { ipAddress = a.Address.ToString() };
                    }
                }
                return new NetworkPlayer { ipAddress = IPAddress.Loopback.ToString() };
            }
        }

        public static NetworkPlayer[] connections
        {
            get { return (isServer || isClient) && writer != null ? new NetworkPlayer[] { other } : new NetworkPlayer[0]; }
        }

        /// <summary>
        /// Here the connections and useNat arguments are ignored, and a second client is refused
        /// while one is connected, unlike Unity, which admits up to the given number of
        /// connections.
        /// </summary>
        public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
        {
            try
            {
                listener = new TcpListener(IPAddress.Any, listenPort);
                listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                listener.Start();
            }
            catch (SocketException)
            {
                listener = null;
                return NetworkConnectionError.CreateSocketOrThreadException;
            }
            isServer = true;
            StartPump();
            TcpListener l = listener;
            new Thread(() => Accept(l)) { IsBackground = true }.Start();
            arrived.Enqueue(() => Engine.Broadcast("OnServerInitialized"));
            return NetworkConnectionError.NoError;
        }

        public static NetworkConnectionError Connect(string ip, int remotePort, string password)
        {
            StartPump();
            new Thread(() =>
            {
                TcpClient c = new TcpClient();
                try
                {
                    c.Connect(ip, remotePort);
                    BinaryWriter w = new BinaryWriter(c.GetStream());
                    w.Write(password ?? "");
                    w.Flush();
                    if (!new BinaryReader(c.GetStream()).ReadBoolean()) throw new IOException("password refused");
                }
                catch (Exception)
                {
                    c.Close();
                    // OnFailedToConnect is sent here without the NetworkConnectionError argument
                    // that Unity passes with it.
                    arrived.Enqueue(() => Engine.Broadcast("OnFailedToConnect"));
                    return;
                }
                arrived.Enqueue(() =>
                {
                    Open(c, ip);
                    isClient = true;
                    Engine.Broadcast("OnConnectedToServer");
                });
            }) { IsBackground = true }.Start();
            return NetworkConnectionError.NoError;
        }

        public static void Disconnect()
        {
            bool wasClient = isClient;
            Close();
            if (listener != null) listener.Stop();
            listener = null;
            isServer = isClient = false;
            if (wasClient) Engine.Broadcast("OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
        }

        // No RPC is buffered by this stand-in: there is nothing to remove.
        public static void RemoveRPCs(NetworkPlayer player)
        {
        }

        public static void RemoveRPCs(NetworkViewID viewID)
        {
        }

        // Destroys the objects that this program instantiated over the network (the other's are its own to destroy).
        public static void DestroyPlayerObjects(NetworkPlayer player)
        {
            foreach (NetworkView nv in Views())
            {
                if (nv.isMine && player.ipAddress != other.ipAddress) Object.Destroy(nv.gameObject);
            }
        }

        /// <summary>
        /// Unity returns the new instance and buffers the call for peers that connect later. This
        /// returns the prefab itself, places the copy with no rotation, ignores group, and sends
        /// nothing when no peer is connected.
        /// </summary>
        public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
        {
            GameObject original = (GameObject)prefab;
            int id = ++nextViewID * 2 + (isServer ? 0 : 1);
            Create(original, id, position, true);
            Send(w =>
            {
                w.Write('I');
                w.Write(original.name);
                w.Write(id);
                w.Write(position.x);
                w.Write(position.y);
                w.Write(position.z);
            });
            return original;
        }

        static void Create(GameObject original, int id, Vector3 position, bool isMine)
        {
            GameObject go = Object.Instantiate(original, position, Quaternion.identity);
            go.SetActive(true);
            NetworkView nv = go.GetComponent<NetworkView>();
            nv.viewID = new NetworkViewID { id = id };
            nv.isMine = isMine;
            Engine.SendMessage(go, "OnNetworkInstantiate", new NetworkMessageInfo());
        }

        static List<NetworkView> Views()
        {
            List<NetworkView> views = new List<NetworkView>();
            foreach (Transform t in Engine.AllTransforms())
            {
                foreach (Component c in t.gameObject.components)
                {
                    if (c is NetworkView nv && !nv.destroyed) views.Add(nv);
                }
            }
            return views;
        }

        static void Accept(TcpListener l)
        {
            while (true)
            {
                TcpClient c;
                try
                {
                    c = l.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                new Thread(() =>
                {
                    try
                    {
                        bool ok = new BinaryReader(c.GetStream()).ReadString() == (incomingPassword ?? "") && writer == null;
                        new BinaryWriter(c.GetStream()).Write(ok);
                        if (!ok)
                        {
                            c.Close();
                            return;
                        }
                    }
                    catch (Exception)
                    {
                        c.Close();
                        return;
                    }
                    arrived.Enqueue(() =>
                    {
                        Open(c, ((IPEndPoint)c.Client.RemoteEndPoint).Address.ToString());
                        Engine.Broadcast("OnPlayerConnected", other);
                    });
                }) { IsBackground = true }.Start();
            }
        }

        static void Open(TcpClient c, string ip)
        {
            peer = c;
            writer = new BinaryWriter(c.GetStream());
            other = new NetworkPlayer { ipAddress = ip };
            BinaryReader reader = new BinaryReader(c.GetStream());
            new Thread(() => Read(c, reader)) { IsBackground = true }.Start();
        }

        static void Close()
        {
            if (peer != null) peer.Close();
            peer = null;
            writer = null;
        }

        // Reads the other side's messages and hands each to the main thread; at the end of the stream the other side
        // is gone.
        static void Read(TcpClient c, BinaryReader r)
        {
            try
            {
                while (true)
                {
                    char kind = r.ReadChar();
                    if (kind == 'I')
                    {
                        string prefabName = r.ReadString();
                        int id = r.ReadInt32();
                        Vector3 position = new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
                        arrived.Enqueue(() => Create(FindPrefab(prefabName), id, position, false));
                    }
                    else
                    {
                        int id = r.ReadInt32();
                        string name = r.ReadString();
                        object[] args = ReadArgs(r);
                        arrived.Enqueue(() =>
                        {
                            foreach (NetworkView nv in Views())
                            {
                                if (nv.viewID.id == id) Engine.SendMessage(nv.gameObject, name, args);
                            }
                        });
                    }
                }
            }
            catch (Exception)
            {
                arrived.Enqueue(() =>
                {
                    if (peer != c) return;
                    Close();
                    if (isServer) Engine.Broadcast("OnPlayerDisconnected", other);
                    else
                    {
                        // the peer type is still client during the message, as in Unity
                        Engine.Broadcast("OnDisconnectedFromServer", NetworkDisconnection.LostConnection);
                        isClient = false;
                    }
                });
            }
        }

        // The prefab that the other side instantiated: the object of that name that holds a NetworkView here.
        static GameObject FindPrefab(string prefabName)
        {
            foreach (Transform t in Engine.AllTransforms())
            {
                if (t.name == prefabName && t.gameObject.components.Exists(c => c is NetworkView)) return t.gameObject;
            }
            throw new InvalidOperationException("no prefab " + prefabName);
        }

        internal static void Send(Action<BinaryWriter> write)
        {
            if (writer == null) return;
            try
            {
                write(writer);
                writer.Flush();
            }
            catch (IOException)
            {
                Close();
            }
        }

        internal static void WriteArgs(BinaryWriter w, object[] args)
        {
            w.Write(args.Length);
            foreach (object a in args)
            {
                switch (a)
                {
                    case bool b: w.Write('b'); w.Write(b); break;
                    case int i: w.Write('i'); w.Write(i); break;
                    case string s: w.Write('s'); w.Write(s); break;
                    case byte[] bytes: w.Write('y'); w.Write(bytes.Length); w.Write(bytes); break;
                    // Unity's RPCs also carry float, Vector3, Quaternion, NetworkPlayer and
                    // NetworkViewID arguments, but those throw here.
                    default: throw new ArgumentException("an RPC can't carry " + a);
                }
            }
        }

        static object[] ReadArgs(BinaryReader r)
        {
            object[] args = new object[r.ReadInt32()];
            for (int i = 0; i < args.Length; i++)
            {
                switch (r.ReadChar())
                {
                    case 'b': args[i] = r.ReadBoolean(); break;
                    case 'i': args[i] = r.ReadInt32(); break;
                    case 's': args[i] = r.ReadString(); break;
                    default: args[i] = r.ReadBytes(r.ReadInt32()); break;
                }
            }
            return args;
        }

        // What arrives from the other side is handled once a frame, on the main thread.
        static void StartPump()
        {
            if (pump != null && !pump.destroyed) return;
            pump = new GameObject();
            pump.name = "Network";
            pump.AddComponent<Pump>();
        }

        class Pump : MonoBehaviour
        {
            void Update()
            {
                while (arrived.TryDequeue(out Action a)) Engine.Guard(a);
            }
        }
    }
}
