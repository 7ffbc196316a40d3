// Stand-in for Fungus's Flowchart (the Fungus library): its variables, and its blocks by name,
// each a UnityEvent that the scene fills with the block's commands.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Fungus
{
    public class Flowchart : MonoBehaviour
    {
        readonly Dictionary<string, int> integers = new Dictionary<string, int>();
        readonly Dictionary<string, bool> booleans = new Dictionary<string, bool>();

        /// <summary>The blocks by name; the scene fills each one's commands.</summary>
        public readonly Dictionary<string, UnityEvent> Blocks = new Dictionary<string, UnityEvent>();

        /// <summary>Runs the named block; false when there is none.</summary>
        public bool ExecuteBlock(string blockName)
        {
            if (!Blocks.TryGetValue(blockName, out UnityEvent block))
            {
                Debug.LogError("Block " + blockName + " does not exist");
                return false;
            }
            block.Invoke();
            return true;
        }

        public void SetIntegerVariable(string key, int value)
        {
            integers[key] = value;
        }

        public int GetIntegerVariable(string key)
        {
            return integers.TryGetValue(key, out int value) ? value : 0;
        }

        public void SetBooleanVariable(string key, bool value)
        {
            booleans[key] = value;
        }

        public bool GetBooleanVariable(string key)
        {
            return booleans.TryGetValue(key, out bool value) && value;
        }
    }
}
