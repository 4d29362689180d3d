// Stand-in for the Unity engine's player loop: the objects of the running scenes, the lifecycle
// messages sent by reflection (Awake, OnEnable, Start, Update, ...), Invoke, coroutines, the
// destroy queue, Instantiate and the Inspector's serialization defaults. Driven by Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class World
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static bool inFrame;
        internal static string buildingScene;
        internal static string activeScene = "";

        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();

        class InvokeEntry { public MonoBehaviour target; public string method; public float time; }
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();

        class Routine { public MonoBehaviour owner; public IEnumerator body; }
        static readonly List<Routine> routines = new List<Routine>();

        static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
        static readonly Dictionary<Type, bool> editModeCache = new Dictionary<Type, bool>();

        internal static void Reset()
        {
            foreach (GameObject go in objects.ToArray()) MarkDestroyed(go);
            objects.Clear();
            pendingStart.Clear();
            destroyQueue.Clear();
            invokes.Clear();
            routines.Clear();
            buildingScene = null;
            activeScene = "";
            inFrame = false;
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            go.sceneName = buildingScene ?? activeScene;
        }

        // ---- messages ----

        static bool GetsMessages(MonoBehaviour mb)
        {
            if (Application.isPlaying) return true;
            Type t = mb.GetType();
            bool result;
            if (!editModeCache.TryGetValue(t, out result))
            {
                result = t.GetCustomAttributes(typeof(ExecuteInEditMode), true).Length > 0;
                editModeCache[t] = result;
            }
            return result;
        }

        static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            string key = type.FullName + ":" + name + ":" + argCount;
            MethodInfo found;
            if (methodCache.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo fallback = null;
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name) continue;
                    int n = m.GetParameters().Length;
                    if (n == argCount) { found = m; break; }
                    if (n == 0) fallback = m;
                }
                if (found == null) found = fallback;
                if (found != null) break;
            }
            methodCache[key] = found;
            return found;
        }

        internal static bool HasMessage(MonoBehaviour mb, string name)
        {
            return FindMethod(mb.GetType(), name, 0) != null || FindMethod(mb.GetType(), name, 1) != null;
        }

        internal static void Send(MonoBehaviour mb, string name, object[] args = null)
        {
            if (mb.destroyed || !GetsMessages(mb)) return;
            MethodInfo m = FindMethod(mb.GetType(), name, args == null ? 0 : args.Length);
            if (m == null) return;
            object[] callArgs = m.GetParameters().Length == 0 ? null : args;
            try
            {
                object result = m.Invoke(mb, callArgs);
                IEnumerator routine = result as IEnumerator;
                // Any message whose method returns an IEnumerator is started as a coroutine here,
                // Awake and Update included; Unity does this only for some messages, such as Start
                // and the collision and trigger ones.
                if (routine != null) StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e)
            {
                Host.LogException(e.InnerException ?? e);
            }
        }

        // While a scene is built, its scripts wait, as in Unity, where they are awoken only once
        // the whole scene is loaded; then they get Awake and OnEnable in the order of creation.
        static bool Deferred(GameObject go) { return buildingScene != null && go.sceneName == buildingScene; }

        internal static void AwakenScene(string sceneName)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.destroyed || go.sceneName != sceneName || !go.InScene || !go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && !mb.destroyed && !mb.awoken && go.activeInHierarchy) Awaken(mb);
                }
            }
        }

        static bool Live(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.enabledValue && mb.gameObject.InScene && mb.gameObject.activeInHierarchy && GetsMessages(mb);
        }

        internal static List<MonoBehaviour> LiveBehaviours()
        {
            List<MonoBehaviour> live = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
            {
                if (go.destroyed || !go.InScene || !go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && Live(mb)) live.Add(mb);
                }
            }
            return live;
        }

        internal static void Broadcast(string message)
        {
            foreach (MonoBehaviour mb in LiveBehaviours())
                if (mb.started && Live(mb)) Send(mb, message);
        }

        // ---- lifecycle ----

        static void Awaken(MonoBehaviour mb)
        {
            if (mb.awoken || !GetsMessages(mb)) return;
            mb.awoken = true;
            Send(mb, "Awake");
            if (mb.enabledValue && !mb.destroyed && mb.gameObject.activeInHierarchy) Enable(mb);
        }

        static void Enable(MonoBehaviour mb)
        {
            if (mb.onEnableCalled) return;
            mb.onEnableCalled = true;
            if (!mb.started && !pendingStart.Contains(mb)) pendingStart.Add(mb);
            Send(mb, "OnEnable");
        }

        static void Disable(MonoBehaviour mb)
        {
            if (!mb.onEnableCalled) return;
            mb.onEnableCalled = false;
            Send(mb, "OnDisable");
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == typeof(Transform)) return go.transform;
            if (type == typeof(RectTransform) || (typeof(UI.Graphic).IsAssignableFrom(type) && !(go.transform is RectTransform)))
            {
                ReplaceTransform(go, new RectTransform());
                if (type == typeof(RectTransform)) return go.transform;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = go;
            Serialization.ApplyDefaults(c);
            go.components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && go.InScene && go.activeInHierarchy && !Deferred(go)) Awaken(mb);
            return c;
        }

        static void ReplaceTransform(GameObject go, Transform replacement)
        {
            Transform old = go.transform;
            replacement.gameObject = go;
            replacement.CopyLocal(old);
            replacement.parentValue = old.parentValue;
            if (old.parentValue != null) old.parentValue.children[old.parentValue.children.IndexOf(old)] = replacement;
            foreach (Transform child in old.children) { child.parentValue = replacement; replacement.children.Add(child); }
            go.components[go.components.IndexOf(old)] = replacement;
            go.transform = replacement;
            old.destroyed = true;
        }

        static void CollectHierarchy(Transform t, List<GameObject> list)
        {
            list.Add(t.gameObject);
            foreach (Transform child in t.children.ToArray()) CollectHierarchy(child, list);
        }

        internal static void ChangeActivation(GameObject go, Action change)
        {
            List<GameObject> hierarchy = new List<GameObject>();
            CollectHierarchy(go.transform, hierarchy);
            bool[] before = new bool[hierarchy.Count];
            for (int i = 0; i < hierarchy.Count; i++) before[i] = hierarchy[i].InScene && hierarchy[i].activeInHierarchy;
            change();
            for (int i = 0; i < hierarchy.Count; i++)
            {
                GameObject g = hierarchy[i];
                bool now = g.InScene && g.activeInHierarchy;
                if (now == before[i] || Deferred(g)) continue;
                foreach (Component c in g.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null || mb.destroyed) continue;
                    if (now)
                    {
                        if (!g.activeInHierarchy) break;
                        if (!mb.awoken) Awaken(mb);
                        else if (mb.enabledValue) Enable(mb);
                    }
                    else Disable(mb);
                }
            }
        }

        internal static void ChangeEnabled(Behaviour b, bool value)
        {
            b.enabledValue = value;
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb == null || !mb.gameObject.InScene || !mb.gameObject.activeInHierarchy || Deferred(mb.gameObject)) return;
            if (value)
            {
                if (!mb.awoken) Awaken(mb);
                else Enable(mb);
            }
            else Disable(mb);
        }

        internal static void RunStarts()
        {
            while (true)
            {
                MonoBehaviour next = pendingStart.Find(Live);
                if (next == null) break;
                pendingStart.Remove(next);
                next.started = true;
                Send(next, "Start");
            }
            pendingStart.RemoveAll(mb => mb.destroyed);
        }

        // ---- find ----

        internal static GameObject Find(string name)
        {
            string[] parts = name.Trim('/').Split('/');
            bool fromRoot = name.StartsWith("/");
            foreach (GameObject go in objects)
            {
                if (go.destroyed || go.name != parts[parts.Length - 1] || !go.InScene || !go.activeInHierarchy) continue;
                Transform t = go.transform;
                bool match = true;
                for (int i = parts.Length - 2; i >= 0 && match; i--)
                {
                    t = t.parentValue;
                    match = t != null && t.gameObject.name == parts[i];
                }
                if (match && (!fromRoot || t.parentValue == null)) return go;
            }
            return null;
        }

        // ---- invoke and coroutines ----

        internal static void AddInvoke(MonoBehaviour target, string method, float delay)
        {
            if (FindMethod(target.GetType(), method, 0) == null)
            {
                Debug.LogError("Trying to Invoke method: " + target.GetType().Name + "." + method + " couldn't be called.");
                return;
            }
            invokes.Add(new InvokeEntry { target = target, method = method, time = Time.time + delay });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            invokes.RemoveAll(e => e.target == (object)target && (method == null || e.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour target, string method)
        {
            return invokes.Exists(e => e.target == (object)target && e.method == method);
        }

        internal static void RunInvokes()
        {
            List<InvokeEntry> due = invokes.FindAll(e => e.time <= Time.time);
            due.Sort((a, b) => a.time.CompareTo(b.time));
            foreach (InvokeEntry e in due)
            {
                if (!invokes.Remove(e)) continue;
                if (e.target.destroyed) continue;
                Send(e.target, e.method);
            }
            invokes.RemoveAll(e => e.target.destroyed);
        }

        static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            Routine r = new Routine { owner = owner, body = body };
            if (Step(r)) routines.Add(r);
        }

        static bool Step(Routine r)
        {
            if (r.owner.destroyed || !r.owner.gameObject.activeInHierarchy) return false;
            try
            {
                // Only MoveNext is called and Current is never read, so whatever the coroutine
                // yields, null, WaitForSeconds or another IEnumerator, it resumes at the next
                // RunCoroutines; Unity waits on the yielded instruction and runs a yielded
                // IEnumerator as a nested coroutine.
                return r.body.MoveNext();
            }
            catch (Exception e)
            {
                Host.LogException(e);
                return false;
            }
        }

        internal static void RunCoroutines()
        {
            foreach (Routine r in routines.ToArray())
                if (!Step(r)) routines.Remove(r);
        }

        // ---- destroy ----

        internal static void QueueDestroy(Object obj, float delay)
        {
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, delay > 0f ? Time.time + delay : float.NegativeInfinity));
        }

        internal static void RunDestroyQueue()
        {
            foreach (KeyValuePair<Object, float> entry in destroyQueue.ToArray())
            {
                if (entry.Value > Time.time) continue;
                destroyQueue.Remove(entry);
                if (entry.Key != null) DestroyNow(entry.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            GameObject go = obj as GameObject;
            if (go != null)
            {
                List<GameObject> hierarchy = new List<GameObject>();
                CollectHierarchy(go.transform, hierarchy);
                foreach (GameObject g in hierarchy)
                    foreach (Component c in g.components.ToArray())
                        EndBehaviour(c as MonoBehaviour);
                if (go.transform.parentValue != null) go.transform.parentValue.children.Remove(go.transform);
                foreach (GameObject g in hierarchy) MarkDestroyed(g);
                return;
            }
            Component component = obj as Component;
            if (component != null)
            {
                if (component is Transform)
                {
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    return;
                }
                EndBehaviour(component as MonoBehaviour);
                component.destroyed = true;
                component.gameObject.components.Remove(component);
                return;
            }
            obj.destroyed = true;
        }

        static void EndBehaviour(MonoBehaviour mb)
        {
            if (mb == null || mb.destroyed) return;
            Disable(mb);
            if (mb.awoken) Send(mb, "OnDestroy");
        }

        static void MarkDestroyed(GameObject g)
        {
            g.destroyed = true;
            foreach (Component c in g.components) c.destroyed = true;
            objects.Remove(g);
        }

        // ---- instantiate ----

        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation, Transform parent)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object asset = original.CloneAsset();
                asset.name = original.name + "(Clone)";
                return asset;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CloneHierarchy(source, map);
            copy.isPrefab = true;   // no messages while it is put together
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                Component from = pair.Key as Component;
                if (from != null && !(from is Transform)) Serialization.CopyFields(from, (Component)pair.Value, map);
            }
            if (parent != null)
            {
                copy.transform.parentValue = parent;
                parent.children.Add(copy.transform);
                copy.sceneName = parent.gameObject.sceneName;
            }
            else copy.sceneName = activeScene;
            if (position.HasValue) copy.transform.position = position.Value;
            if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            ChangeActivation(copy, () => copy.isPrefab = false);
            return original is GameObject ? copy : map[original];
        }

        static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.isPrefab = true;
            copy.activeSelfValue = source.activeSelfValue;
            copy.tag = source.tag;
            copy.layer = source.layer;
            if (source.transform is RectTransform) ReplaceTransform(copy, new RectTransform());
            copy.transform.CopyLocal(source.transform);
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.gameObject = copy;
                Behaviour b = c as Behaviour;
                if (b != null) ((Behaviour)cc).enabledValue = b.enabledValue;
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children)
            {
                if (child.destroyed) continue;
                GameObject childCopy = CloneHierarchy(child.gameObject, map);
                childCopy.isPrefab = false;
                childCopy.transform.parentValue = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }
    }

    // The fields that Unity serializes, their Inspector defaults, and their copy on Instantiate.
    internal static class Serialization
    {
        static readonly Assembly engineAssembly = typeof(Serialization).Assembly;
        static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

        static bool IsEngineType(Type t) { return t.Assembly == engineAssembly; }

        static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableElement(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableElement(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
            if (t.IsValueType && IsEngineType(t)) return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericTypeDefinition;
        }

        static bool IsSerializableElement(Type t)
        {
            return !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializableType(t);
        }

        // Serialized fields of a script or of a [Serializable] class; every field of an engine type
        // except the [NonSerialized] ones.
        static List<FieldInfo> Fields(Type type)
        {
            List<FieldInfo> fields;
            if (fieldCache.TryGetValue(type, out fields)) return fields;
            fields = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    bool engine = IsEngineType(t);
                    if (!engine && !(f.IsPublic || f.IsDefined(typeof(SerializeField), true))) continue;
                    if (!engine && !IsSerializableType(f.FieldType)) continue;
                    fields.Add(f);
                }
            }
            fieldCache[type] = fields;
            return fields;
        }

        internal static void ApplyDefaults(object target, int depth = 0)
        {
            if (depth > 7 || IsEngineType(target.GetType())) return;
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                if (f.GetValue(target) != null) continue;
                object value = DefaultValue(f.FieldType, depth);
                if (value != null) f.SetValue(target, value);
            }
        }

        static object DefaultValue(Type t, int depth)
        {
            if (t == typeof(string)) return "";
            if (typeof(Object).IsAssignableFrom(t) || t.IsValueType) return null;
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            object value = Activator.CreateInstance(t, true);
            ApplyDefaults(value, depth + 1);
            return value;
        }

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Fields(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) return null;
            Object o = value as Object;
            if (o != null)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || depth > 7) return value;
            // Delegates are kept, or rebound to the copy of their target when that target is an
            // Object in the map; since all fields of an engine type such as UnityEvent are copied,
            // listeners added with AddListener reach the clone, whereas Unity serializes only
            // persistent listeners, so its clone starts without the runtime ones.
            Delegate d = value as Delegate;
            if (d != null)
            {
                Object target = d.Target as Object;
                Object mappedTarget;
                if (target != null && map.TryGetValue(target, out mappedTarget))
                    return Delegate.CreateDelegate(d.GetType(), mappedTarget, d.Method);
                return d;
            }
            Array array = value as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            IList list = value as IList;
            if (list != null && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list) copy.Add(CopyValue(item, map, depth + 1));
                return copy;
            }
            if (!t.IsDefined(typeof(SerializableAttribute), false) || (t.IsValueType && IsEngineType(t))) return value;
            object clone = Activator.CreateInstance(t, true);
            foreach (FieldInfo f in Fields(t))
                f.SetValue(clone, CopyValue(f.GetValue(value), map, depth + 1));
            return clone;
        }
    }
}
