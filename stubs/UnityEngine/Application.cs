// Plain stand-in for Unity's API (no engine, no rendering): Application, its data folders and Quit.
using System;
using System.IO;
using System.Net.NetworkInformation;

namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        // Not reachable when no network interface but the loopback is up (or of unknown state), as on a machine that has
        // lost its network.
        public static NetworkReachability internetReachability
        {
            get
            {
                foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if ((ni.OperationalStatus == OperationalStatus.Up || ni.OperationalStatus == OperationalStatus.Unknown) && ni.NetworkInterfaceType != NetworkInterfaceType.Loopback) return NetworkReachability.ReachableViaLocalAreaNetwork;
                }
                return NetworkReachability.NotReachable;
            }
        }

        // The data the game ships: the StreamingAssets folder beside the running assembly.
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

        // Where the player's files go: the folder WW2T_DATA names, else ww2t-data in the home folder.
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("WW2T_DATA");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "ww2t-data");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        // Ends Engine.Run after the current line; the process is not killed.
        public static void Quit() { Engine.quit = true; }
    }
}
