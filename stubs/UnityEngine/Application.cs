// Stand-in for UnityEngine.Application (Unity engine): the persistent data folder.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>The environment variable that names the persistent data folder.</summary>
        public const string PersistentDataPathVariable = "PERSISTENT_DATA_PATH";

        /// <summary>The folder named by PERSISTENT_DATA_PATH (default: PersistentData beside the program), created if missing.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable(PersistentDataPathVariable);
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(AppContext.BaseDirectory, "PersistentData");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }
}
