// Plain stand-in for Unity's API (no engine, no rendering): Resources. There is no art: every path gives blank objects,
// enough of them for any index the game uses.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        const int COUNT = 256;
        internal static readonly Dictionary<string, Array> loaded = new Dictionary<string, Array>();

        public static T[] LoadAll<T>(string path) where T : Object, new()
        {
            string key = typeof(T).Name + ":" + path;
            if (!loaded.TryGetValue(key, out Array items))
            {
                T[] blank = new T[COUNT];
                for (int i = 0; i < COUNT; i++) blank[i] = new T { name = path + "_" + i };
                loaded[key] = items = blank;
            }
            return (T[])items.Clone();
        }
    }
}
