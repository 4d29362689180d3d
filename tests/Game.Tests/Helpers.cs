using System;
using System.IO;
using System.Reflection;
using DG.Tweening;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Every test starts from an empty engine and fresh input bundles, with PlayerPrefs kept in a
// folder of its own.
public abstract partial class EngineTest
{
    protected EngineTest()
    {
        Host.Reset();
        foreach (KeyCodeBundle bundle in new[] { KeyCodeBundles.Up, KeyCodeBundles.Down, KeyCodeBundles.Left, KeyCodeBundles.Right, KeyCodeBundles.Fire, KeyCodeBundles.Exit })
            bundle.justTurnedDown = bundle.axis_isBeingPressed = false;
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

    // Gives each unset reference of a screen script (objects, texts, sprites, tween animations,
    // delayed events) an object of its own under the script, named after the field, as the
    // screen's prefab wires them; the ON, hover and press states of its buttons start hidden.
    protected static T Fill<T>(T script) where T : MonoBehaviour
    {
        Type[] wired = { typeof(GameObject), typeof(TextMesh), typeof(SpriteRenderer), typeof(DOTweenAnimation), typeof(DelayedEvent), typeof(UnityEngine.UI.Text) };
        foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
        {
            if (Array.IndexOf(wired, f.FieldType) < 0 || f.GetValue(script) as UnityEngine.Object != null) continue;
            GameObject go = new GameObject(f.Name);
            go.transform.SetParent(script.transform, false);
            object value = f.FieldType == typeof(GameObject) ? go : (object)go.AddComponent(f.FieldType);
            if (value is DOTweenAnimation) ((DOTweenAnimation)value).autoPlay = false;
            if (value is DelayedEvent) ((DelayedEvent)value).onStart = false;
            string n = f.Name.ToLowerInvariant();
            go.SetActive(!(f.Name.EndsWith("_ON") || n.EndsWith("press") || n.EndsWith("hover")));
            f.SetValue(script, value);
        }
        return script;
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

    // An AchievementsManager with its scene references and `count` achievements, each with its
    // world log entry, under it so that its Start runs first and numbers them.
    protected static AchievementsManager Achievements(int count)
    {
        if (GameObject.Find("MusicManager") == null) Spawn<MusicManager>("MusicManager");
        GameObject camera = GameObject.Find("Main Camera");
        GameObject notificationCamera = new GameObject("AchievementNotificationCamera");
        notificationCamera.transform.SetParent(camera.transform);
        notificationCamera.AddComponent<Colorful.Grayscale>();
        notificationCamera.SetActive(false);
        GameObject notification = Host.Prefab("AchievementNotification");
        notification.AddComponent<DelayedEvent>().onStart = false;
        foreach (string path in new[] { "Entry_Title/Entry_Title_TextMesh_FG", "Entry_Condition/Entry_Condition_TextMesh_FG" })
        {
            GameObject holder = new GameObject(path.Split('/')[0]);
            holder.transform.SetParent(notification.transform);
            GameObject text = new GameObject(path.Split('/')[1]);
            text.transform.SetParent(holder.transform);
            text.AddComponent<TextMesh>();
        }
        return Spawn<AchievementsManager>("AchievementsManager", m =>
        {
            m.achievementNotification_FG = notification;
            m.achievementNotifications_accumulator = new GameObject("AchievementNotifications");
            m.worldLogEntriesManager = m.gameObject.AddComponent<WorldLogEntriesManager>();
            for (int i = 0; i < count; i++)
            {
                GameObject entry = new GameObject("Achievement_" + i);
                entry.transform.SetParent(m.transform);
                Achievement achievement = entry.AddComponent<Achievement>();
                achievement.condition_text = "Condition " + i;
                achievement.associated_worldLog = entry.AddComponent<WorldLogEntry>();
                achievement.associated_worldLog.associated_achievement = achievement;
                achievement.associated_worldLog.title = "Log " + i;
                m.achievements.Add(achievement);
                m.worldLogEntriesManager.entries.Add(achievement.associated_worldLog);
            }
        });
    }

    // A key pressed for one frame and released for the next.
    protected static void Tap(KeyCode key)
    {
        Host.Press(key);
        Host.Frame();
        Host.Release(key);
        Host.Frame();
    }

    protected static int PlayCount(string group) { return MasterAudio.Played.FindAll(p => p.group == group).Count; }

    protected static void NoExceptions()
    {
        Assert.Empty(Host.Exceptions);
    }
}
