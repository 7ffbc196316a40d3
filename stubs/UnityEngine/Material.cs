// Stand-in for UnityEngine.Material and Shader (Unity engine): property values kept by Shader.PropertyToID id.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        readonly Dictionary<int, Vector4> vectors = new Dictionary<int, Vector4>();

        /// <summary>The renderer whose own copy this is (Renderer.material), if any.</summary>
        internal Renderer owner;

        public Material(Shader shader)
        {
        }

        /// <summary>A new material with the name and all property values of the source.</summary>
        public Material(Material source)
        {
            name = source.name;
            floats = new Dictionary<int, float>(source.floats);
            vectors = new Dictionary<int, Vector4>(source.vectors);
        }

        public void SetFloat(string name, float value)
        {
            SetFloat(Shader.PropertyToID(name), value);
        }

        public void SetFloat(int nameID, float value)
        {
            floats[nameID] = value;
        }

        public float GetFloat(string name)
        {
            return floats.TryGetValue(Shader.PropertyToID(name), out float value) ? value : 0;
        }

        public Vector4 GetVector(string name)
        {
            return vectors.TryGetValue(Shader.PropertyToID(name), out Vector4 value) ? value : default;
        }

        public void SetVector(string name, Vector4 value)
        {
            vectors[Shader.PropertyToID(name)] = value;
        }

        /// <summary>Colors are vector properties, as in Unity.</summary>
        public void SetColor(string name, Color value)
        {
            vectors[Shader.PropertyToID(name)] = new Vector4(value.r, value.g, value.b, value.a);
        }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        Shader()
        {
        }

        /// <summary>A stable id per property name: the same name always gives the same id.</summary>
        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out int id))
            {
                id = ids.Count + 1;
                ids[name] = id;
            }
            return id;
        }
    }
}
