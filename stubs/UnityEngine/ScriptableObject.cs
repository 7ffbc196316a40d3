// Stand-in for UnityEngine.ScriptableObject (Unity engine): plain working replacement.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            // No Awake or OnEnable runs here, unlike Unity's CreateInstance.
            var asset = (ScriptableObject)Serialization.NewInstance(type);
            Serialization.FillDefaults(asset);
            return asset;
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }
    }
}
