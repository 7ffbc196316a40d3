using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The host's part for one test: an empty scene, a fresh save folder, the game's static fields
/// as they were at load, and the few objects a job needs, built in code as a scene would hold them.
/// </summary>
public abstract class Host : IDisposable
{
    static readonly List<(FieldInfo field, object value)> statics = typeof(SaveData).Assembly.GetTypes()
        .Where(t => !t.ContainsGenericParameters)
        .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
        .Where(f => !f.IsLiteral && !f.IsInitOnly)
        .Select(f => (f, Copy(f.GetValue(null))))
        .ToList();

    protected readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    protected Host()
    {
        Engine.Clear();
        foreach (var (field, value) in statics)
        {
            field.SetValue(null, Copy(value));
        }
        Environment.SetEnvironmentVariable(Application.PersistentDataPathVariable, SaveFolder);
    }

    public void Dispose()
    {
        Engine.Clear();
        if (Directory.Exists(SaveFolder))
        {
            Directory.Delete(SaveFolder, true);
        }
    }

    static object Copy(object value)
    {
        if (value is Array array)
        {
            return array.Clone();
        }
        return value is System.Collections.IDictionary || value is System.Collections.IList ? Activator.CreateInstance(value.GetType(), value) : value;
    }

    /// <summary>A new active object with the given components.</summary>
    protected static GameObject Make(string name, params Type[] components)
    {
        return new GameObject(name, components);
    }

    protected static T Add<T>(string name = null) where T : Component
    {
        return new GameObject(name ?? typeof(T).Name).AddComponent<T>();
    }

    /// <summary>A prefab: an active child of an inactive holder, so only its clones run.</summary>
    protected static GameObject Prefab(string name, params Type[] components)
    {
        var holder = new GameObject("Prefabs");
        holder.SetActive(false);
        var prefab = new GameObject(name);
        prefab.transform.SetParent(holder.transform);
        foreach (Type component in components)
        {
            prefab.AddComponent(component);
        }
        return prefab;
    }

    /// <summary>Sets a serialized field as the inspector would.</summary>
    protected static T Set<T>(T target, string field, object value)
    {
        Engine.SetField(target, field, value);
        return target;
    }

    protected static void Run(float seconds)
    {
        Engine.Step(seconds);
    }

    /// <summary>A SaveData object that creates or loads the save in the test's folder.</summary>
    protected static SaveData Save()
    {
        return Add<SaveData>();
    }
}
