using System;
using System.IO;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Every test starts from an empty engine, with PlayerPrefs kept in a folder of its own.
public abstract class EngineTest
{
    protected EngineTest()
    {
        Host.Reset();
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Application.persistentDataPath);
    }

    // An object as a scene holds it: the components get their Inspector values before Awake.
    protected static T Spawn<T>(string name, Action<T> setup = null, Transform parent = null) where T : Component
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        if (parent != null) go.transform.SetParent(parent, false);
        T component = go.AddComponent<T>();
        if (setup != null) setup(component);
        go.SetActive(true);
        return component;
    }

    // The example's level, without its enemy spawner; returns the ship.
    protected static GameObject LoadLevel()
    {
        Level.Register();
        SceneManager.LoadScene(Level.Name);
        UnityEngine.Object.DestroyImmediate(GameObject.Find("EnemySpawner"));
        return GameObject.Find("Aircraft");
    }

    // The scene objects that scripts find by name.
    protected static MasterAudio Audio() { return Spawn<MasterAudio>("MasterAudio"); }

    protected static TemporaryObjectsCreator Systems()
    {
        return Spawn<TemporaryObjectsCreator>("Systems", s => s.temporaryObjectsAccumulator = new GameObject("TemporaryObjects"));
    }

    protected static Shaker CamerasShaker() { return Spawn<Shaker>("CamerasShaker"); }

    protected static GameObject Prefab(string name, params System.Type[] components)
    {
        GameObject prefab = Host.Prefab(name);
        foreach (System.Type type in components) prefab.AddComponent(type);
        return prefab;
    }

    protected static int PlayCount(string group) { return MasterAudio.Played.FindAll(p => p.group == group).Count; }

    protected static void NoExceptions()
    {
        Assert.Empty(Host.Exceptions);
    }
}
