// Stand-in for UnityEngine.SceneManagement.SceneManager (Unity engine): a scene load destroys
// what is not kept and records the scene's name; scene contents are engine content.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            Engine.SceneLoads.Add(new SceneLoad { name = sceneName, operation = new AsyncOperation { allowSceneActivation = true } });
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var load = new SceneLoad { name = sceneName, operation = new AsyncOperation() };
            Engine.SceneLoads.Add(load);
            return load.operation;
        }

        /// <summary>At the end of a frame, the first pending load whose activation is allowed.</summary>
        internal static void Process()
        {
            SceneLoad load = Engine.SceneLoads.FirstOrDefault();
            if (load != null && load.operation.allowSceneActivation)
            {
                Engine.SceneLoads.Remove(load);
                Engine.LoadScene(load.name);
            }
        }
    }

    internal sealed class SceneLoad
    {
        internal string name;
        internal AsyncOperation operation;
    }
}

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool allowSceneActivation { get; set; } = true;
    }
}
