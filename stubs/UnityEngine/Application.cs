// Stand-in for UnityEngine's Application (data folders, set by environment variables).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath
        {
            get { return Folder("UNITY_PERSISTENT_DATA_PATH", "PersistentData"); }
        }

        public static string streamingAssetsPath
        {
            get { return Folder("UNITY_STREAMING_ASSETS_PATH", "StreamingAssets"); }
        }

        /// <summary>
        /// Unity sets these per platform; here environment variable or current folder.
        /// </summary>
        private static string Folder(string variable, string defaultName)
        {
            string path = Environment.GetEnvironmentVariable(variable);
            return string.IsNullOrEmpty(path) ? Path.Combine(Directory.GetCurrentDirectory(), defaultName) : path;
        }
    }
}
