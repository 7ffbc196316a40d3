using System;
using System.Collections.Generic;
using UnityEngine;

namespace MoonSharp.Interpreter
{
    /// <summary>
    /// No access modifier means the class is internal, usable only inside this assembly.
    /// </summary>
    static class Extension_Methods
    {
        /// <summary>
        /// Gets the value associated with the specified key.
        /// If the key does not exist then the default value is returned.
        /// </summary>
        public static TValue GetOrDefault<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key)
        {
            TValue result;

            // TryGetValue throws ArgumentNullException for a null key.
            if (dictionary.TryGetValue(key, out result))
            {
                return result;
            }

            // For reference types this is null and for numeric types 0.
            return default(TValue);
        }

        /// <summary>
        /// Gets the value associated with the specified key.
        /// If the key does not exist then the value creation function "creator" is invoked and its result is added to the dictionary as well as returned
        /// </summary>
        public static TValue GetOrCreate<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, Func<TValue> creator)
        {
            TValue result;

            // creator runs only on a miss; the stored result is returned by later calls.
            if (!dictionary.TryGetValue(key, out result))
            {
                result = creator();
                dictionary.Add(key, result);
            }

            return result;
        }
    }
}
