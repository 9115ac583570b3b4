// Stand-in for the Unity engine (UnityEngine): not Unity, a plain engine that lets the game's scripts
// run here. It keeps GameObjects, components and a Transform tree, calls Awake/Start/Update/OnDestroy,
// runs coroutines and Invoke timers on a frame clock that the host or a test steps (Engine.Step), loads
// scenes through builders the host registers, reads views from the repository's Resources/ folder and
// gives blank placeholders for missing art and missing view parts. Sound, screen and camera keep values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>The engine's part that Unity does itself: the frame loop, scenes and object building.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<InvokeTimer> invokes = new List<InvokeTimer>();
        internal static readonly List<KeyValuePair<float, Object>> destroyQueue = new List<KeyValuePair<float, Object>>();
        internal static readonly List<Action> nextFrame = new List<Action>();
        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        internal static int building;
        internal static AsyncOperation pendingScene;
        internal static string pendingSceneName;
        /// <summary>Where Resources.Load reads views and assets (the repository's Resources/ folder).</summary>
        public static string resourcesPath = Environment.GetEnvironmentVariable("GAME_RESOURCES") ?? "Resources";

        public static void RegisterScene(string name, Action builder)
        {
            sceneBuilders[name] = builder;
        }

        /// <summary>Builds scene objects the way a scene file would: Awake runs once all are made and linked.</summary>
        static void Build(Action builder, JsonElement? spec)
        {
            int first = objects.Count;
            building++;
            try { builder(); }
            finally { building--; }
            var made = objects.Skip(first).Where(o => o.transform.parent == null).ToList();
            foreach (var root in made)
            {
                Wire(root, spec);
            }
            if (building == 0)
            {
                AwakePending();
            }
        }

        public static void LoadScene(string name)
        {
            foreach (var go in objects.ToList())
            {
                if (go.transform.parent == null && !go.dontDestroy)
                {
                    DestroyNow(go);
                }
            }
            Action builder;
            if (sceneBuilders.TryGetValue(name, out builder))
            {
                Build(builder, null);
            }
            else
            {
                Debug.Log("Engine: no builder for scene " + name);
            }
        }

        /// <summary>One frame: scene loads, Start, Update, coroutines, Invoke timers, tweens and destroys.</summary>
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            if (pendingSceneName != null)
            {
                string name = pendingSceneName;
                pendingSceneName = null;
                LoadScene(name);
                if (pendingScene != null)
                {
                    pendingScene.done = true;
                    pendingScene = null;
                }
            }
            var actions = nextFrame.ToList();
            nextFrame.Clear();
            foreach (var a in actions)
            {
                Safe(a);
            }
            var live = objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
            foreach (var mb in live)
            {
                if (!mb.started && mb.awoken && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
            }
            // Step sends no LateUpdate or FixedUpdate, both of which Unity calls on live scripts.
            foreach (var mb in live)
            {
                if (mb.started && mb.isActiveAndEnabled)
                {
                    Send(mb, "Update");
                }
            }
            foreach (var co in coroutines.ToList())
            {
                co.Tick(deltaTime);
            }
            coroutines.RemoveAll(c => c.finished);
            foreach (var inv in invokes.ToList())
            {
                inv.Tick(deltaTime);
            }
            invokes.RemoveAll(i => i.done);
            DG.Tweening.DOTween.Tick(deltaTime);
            for (int i = 0; i < destroyQueue.Count; i++)
            {
                destroyQueue[i] = new KeyValuePair<float, Object>(destroyQueue[i].Key - deltaTime, destroyQueue[i].Value);
            }
            foreach (var d in destroyQueue.Where(d => d.Key <= 0f).ToList())
            {
                destroyQueue.Remove(d);
                DestroyNow(d.Value);
            }
        }

        /// <summary>Sends the app's pause message to every script, as the OS does when it leaves or returns.</summary>
        public static void ApplicationPause(bool pause)
        {
            foreach (var mb in objects.SelectMany(o => o.components).OfType<MonoBehaviour>().ToList())
            {
                if (mb.awoken)
                {
                    Send(mb, "OnApplicationPause", pause);
                    Send(mb, "OnApplicationFocus", !pause);
                }
            }
        }

        internal static void Safe(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.Log("Exception: " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e)); }
        }

        internal static bool Send(Component target, string method, params object[] args)
        {
            var m = FindMethod(target.GetType(), method, args.Length);
            if (m == null)
            {
                return false;
            }
            object result = null;
            Safe(() => result = m.Invoke(target, args));
            var routine = result as IEnumerator;
            if (routine != null && target is MonoBehaviour)
            {
                ((MonoBehaviour)target).StartCoroutine(routine);
            }
            return true;
        }

        internal static MethodInfo FindMethod(Type type, string method, int argCount)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == argCount);
                if (m != null)
                {
                    return m;
                }
            }
            return null;
        }

        internal static void AwakePending()
        {
            foreach (var go in objects.ToList())
            {
                if (!go.destroyed && go.activeInHierarchy)
                {
                    foreach (var c in go.components.ToList())
                    {
                        AwakeComponent(c);
                    }
                }
            }
        }

        internal static void AwakeComponent(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb == null || mb.awoken || c.gameObject.prefab || c.destroyed)
            {
                return;
            }
            mb.awoken = true;
            Send(mb, "Awake");
            if (mb.enabled)
            {
                Send(mb, "OnEnable");
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null || obj.destroyed)
            {
                return;
            }
            var go = obj as GameObject;
            if (go != null)
            {
                foreach (var child in go.transform.children.ToList())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (var c in go.components.ToList())
                {
                    DestroyNow(c);
                }
                go.destroyed = true;
                if (go.transform.parent != null)
                {
                    go.transform.parent.children.Remove(go.transform);
                }
                objects.Remove(go);
                return;
            }
            var comp = obj as Component;
            if (comp != null)
            {
                var mb = comp as MonoBehaviour;
                if (mb != null && mb.awoken)
                {
                    Send(mb, "OnDestroy");
                }
                comp.destroyed = true;
                comp.gameObject.components.Remove(comp);
                return;
            }
            obj.destroyed = true;
        }

        internal static bool IsEngineType(Type t)
        {
            return t.Namespace != null && (t.Namespace.StartsWith("UnityEngine") || t.Namespace.StartsWith("Spine") || t.Namespace.StartsWith("DG"));
        }

        // ---- views and placeholders ----

        internal static Object LoadResource(string path, Type type)
        {
            string file = Path.Combine(resourcesPath, path);
            if (type == typeof(TextAsset) || type == null)
            {
                foreach (var ext in new[] { ".bytes", ".txt" })
                {
                    if (File.Exists(file + ext))
                    {
                        return new TextAsset { name = Path.GetFileName(path), bytes = File.ReadAllBytes(file + ext) };
                    }
                }
            }
            if (type == null || type == typeof(GameObject))
            {
                GameObject prefab;
                if (prefabs.TryGetValue(path, out prefab))
                {
                    return prefab;
                }
                if (File.Exists(file + ".json"))
                {
                    prefab = BuildView(JsonDocument.Parse(File.ReadAllText(file + ".json")).RootElement, Path.GetFileName(path), true);
                }
                else if (Directory.Exists(Path.GetDirectoryName(file)))
                {
                    // A path whose folder exists but that has no view file gives an empty
                    // GameObject here, while Unity's Resources.Load returns null when no asset is
                    // at the path.
                    prefab = new GameObject(Path.GetFileName(path)) { prefab = true };
                    objects.Remove(prefab);
                }
                else
                {
                    Debug.Log("Resources.Load: '" + path + "' is not in " + resourcesPath);
                    return null;
                }
                prefabs[path] = prefab;
                return prefab;
            }
            if (type == typeof(TextAsset))
            {
                Debug.Log("Resources.Load: '" + path + "' is not in " + resourcesPath);
                return null;
            }
            // Any other asset type gives a blank object of that type even when no file exists;
            // Unity returns null for a missing asset.
            var blank = (Object)Activator.CreateInstance(type, true);
            blank.name = Path.GetFileName(path);
            return blank;
        }

        /// <summary>Builds scene objects from a view file (the host's scene descriptions).</summary>
        public static void Spawn(string file)
        {
            var spec = JsonDocument.Parse(File.ReadAllText(file)).RootElement;
            Build(() =>
            {
                foreach (var c in spec.GetProperty("children").EnumerateArray())
                {
                    BuildNode(c, c.GetProperty("name").GetString(), null, false);
                }
            }, spec);
        }

        /// <summary>Reads a view: {"components": [...], "fields": {"Type.field": n}, "animator": {"1": "Event"}, "children": [{"name": ...}]}.</summary>
        static GameObject BuildView(JsonElement spec, string name, bool prefab)
        {
            building++;
            var go = BuildNode(spec, name, null, prefab);
            building--;
            Wire(go, spec);
            return go;
        }

        static GameObject BuildNode(JsonElement spec, string name, Transform parent, bool prefab)
        {
            var go = new GameObject(name) { prefab = prefab };
            if (prefab)
            {
                objects.Remove(go);
            }
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            JsonElement e;
            if (spec.TryGetProperty("active", out e))
            {
                go.activeSelf = e.GetBoolean();
            }
            if (spec.TryGetProperty("components", out e))
            {
                foreach (var c in e.EnumerateArray())
                {
                    go.AddComponent(FindType(c.GetString()));
                }
            }
            if (spec.TryGetProperty("values", out e))
            {
                foreach (var p in e.EnumerateObject())
                {
                    foreach (var c in go.components)
                    {
                        var f = c.GetType().GetField(p.Name);
                        if (f != null)
                        {
                            f.SetValue(c, p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : Convert.ChangeType(p.Value.GetDouble(), f.FieldType, System.Globalization.CultureInfo.InvariantCulture));
                        }
                    }
                }
            }
            if (spec.TryGetProperty("links", out e))
            {
                foreach (var p in e.EnumerateObject())
                {
                    pendingLinks.Add(Tuple.Create(go, p.Name, p.Value.GetString()));
                }
            }
            if (spec.TryGetProperty("animator", out e))
            {
                var animator = go.AddComponent<Animator>();
                foreach (var p in e.EnumerateObject())
                {
                    animator.events[int.Parse(p.Name)] = p.Value.GetString();
                }
            }
            if (spec.TryGetProperty("children", out e))
            {
                foreach (var c in e.EnumerateArray())
                {
                    BuildNode(c, c.GetProperty("name").GetString(), go.transform, prefab);
                }
            }
            return go;
        }

        internal static Type FindType(string name)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                var t = asm.GetType(name) ?? asm.GetType("UnityEngine." + name) ?? asm.GetType("UnityEngine.UI." + name) ?? asm.GetType("Spine.Unity." + name);
                if (t != null)
                {
                    return t;
                }
            }
            throw new ArgumentException("Engine: no component type " + name);
        }

        static bool Serialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) && f.GetCustomAttribute<NonSerializedAttribute>() == null;
        }

        /// <summary>
        /// Fills what a view or scene leaves empty: engine-typed fields get blank children, fields of the game's
        /// own component types link to the nearest such component (searching the ancestors' subtrees outward),
        /// arrays take the sizes the spec gives ("Type.field": n) or stay empty, strings become "".
        /// </summary>
        static readonly List<Tuple<GameObject, string, string>> pendingLinks = new List<Tuple<GameObject, string, string>>();

        internal static void Wire(GameObject root, JsonElement? spec)
        {
            // "links": {"field": "name"} points a field at a named object of the same view.
            foreach (var link in pendingLinks.ToList())
            {
                var target = root.GetComponentsInChildrenAll().OfType<Transform>().FirstOrDefault(t => t.gameObject.name == link.Item3);
                if (target == null)
                {
                    continue;
                }
                pendingLinks.Remove(link);
                foreach (var c in link.Item1.components)
                {
                    var f = c.GetType().GetField(link.Item2);
                    if (f != null)
                    {
                        f.SetValue(c, f.FieldType == typeof(GameObject) ? target.gameObject : (object)target.gameObject.GetComponent(f.FieldType));
                    }
                }
            }
            var sizes = new Dictionary<string, JsonElement>();
            CollectFields(spec, sizes);
            var work = new Queue<Component>(root.GetComponentsInChildrenAll());
            while (work.Count > 0)
            {
                var comp = work.Dequeue();
                if (IsEngineType(comp.GetType()))
                {
                    continue;
                }
                for (var t = comp.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!Serialized(f))
                        {
                            continue;
                        }
                        JsonElement given;
                        bool hasSpec = sizes.TryGetValue(comp.GetType().Name + "." + f.Name, out given) || sizes.TryGetValue(t.Name + "." + f.Name, out given);
                        object value = f.GetValue(comp);
                        var ft = f.FieldType;
                        if (ft.IsArray)
                        {
                            var et = ft.GetElementType();
                            var arr = value as Array;
                            if (hasSpec && given.ValueKind == JsonValueKind.Array)
                            {
                                var named = given.EnumerateArray().Select(e => root.GetComponentsInChildrenAll().OfType<Transform>().First(x => x.gameObject.name == e.GetString())).ToList();
                                arr = Array.CreateInstance(et, named.Count);
                                for (int i = 0; i < named.Count; i++)
                                {
                                    arr.SetValue(et == typeof(GameObject) ? named[i].gameObject : (object)named[i].gameObject.GetComponent(et), i);
                                }
                                f.SetValue(comp, arr);
                            }
                            else if (arr == null || hasSpec)
                            {
                                int n = hasSpec ? given.GetInt32() : 0;
                                var fresh = Array.CreateInstance(et, n);
                                if (arr != null)
                                {
                                    Array.Copy(arr, fresh, Math.Min(n, arr.Length));
                                }
                                arr = fresh;
                                f.SetValue(comp, arr);
                            }
                            if (typeof(Component).IsAssignableFrom(et) && !IsEngineType(et))
                            {
                                var scope = comp.gameObject.prefab ? new[] { root } : new[] { root }.Concat(objects.Where(o => o.transform.parent == null && o != root && !o.destroyed)).ToArray();
                                var found = scope.SelectMany(o => o.GetComponentsInChildrenAll()).Where(c => et.IsInstanceOfType(c) && c != comp).ToList();
                                for (int i = 0; i < arr.Length && i < found.Count; i++)
                                {
                                    if ((arr.GetValue(i) as Object) == null)
                                    {
                                        arr.SetValue(found[i], i);
                                    }
                                }
                            }
                            if (typeof(Object).IsAssignableFrom(et) || et == typeof(string))
                            {
                                for (int i = 0; i < arr.Length; i++)
                                {
                                    if (arr.GetValue(i) == null || (arr.GetValue(i) as Object) == null && et != typeof(string))
                                    {
                                        arr.SetValue(Blank(comp, et, f.Name + i, false, work), i);
                                    }
                                }
                            }
                        }
                        else if (hasSpec && (ft.IsPrimitive || ft == typeof(string) || ft.IsEnum))
                        {
                            f.SetValue(comp, ft == typeof(string) ? given.GetString() : Convert.ChangeType(given.GetDouble(), ft.IsEnum ? typeof(int) : ft, System.Globalization.CultureInfo.InvariantCulture));
                        }
                        else if (value == null || (value is Object && (Object)value == null))
                        {
                            if (typeof(Object).IsAssignableFrom(ft) || ft == typeof(string))
                            {
                                f.SetValue(comp, Blank(comp, ft, f.Name, true, work));
                            }
                            else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                            {
                                f.SetValue(comp, Activator.CreateInstance(ft));
                            }
                            else if (ft.IsClass && ft.GetCustomAttribute<SerializableAttribute>() != null && !typeof(Delegate).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
                            {
                                f.SetValue(comp, Activator.CreateInstance(ft));
                            }
                        }
                    }
                }
            }
        }

        static void CollectFields(JsonElement? spec, Dictionary<string, JsonElement> sizes)
        {
            if (spec == null)
            {
                return;
            }
            JsonElement e;
            if (spec.Value.TryGetProperty("fields", out e))
            {
                foreach (var p in e.EnumerateObject())
                {
                    sizes[p.Name] = p.Value;
                }
            }
            if (spec.Value.TryGetProperty("children", out e))
            {
                foreach (var c in e.EnumerateArray())
                {
                    CollectFields(c, sizes);
                }
            }
        }

        static object Blank(Component owner, Type type, string name, bool linkNearest, Queue<Component> work)
        {
            if (type == typeof(string))
            {
                return "";
            }
            var named = linkNearest ? owner.gameObject.GetComponentsInChildrenAll().OfType<Transform>().FirstOrDefault(c => c.gameObject.name == name && c != owner.transform) : null;
            if (named != null)
            {
                return type == typeof(GameObject) ? named.gameObject : (object)named.gameObject.GetComponent(type);
            }
            if (typeof(Component).IsAssignableFrom(type) && !IsEngineType(type))
            {
                if (linkNearest)
                {
                    for (var t = owner.transform; t != null; t = t.parent)
                    {
                        var found = t.gameObject.GetComponentsInChildrenAll().FirstOrDefault(c => type.IsInstanceOfType(c) && c != owner);
                        if (found != null)
                        {
                            return found;
                        }
                    }
                    if (!owner.gameObject.prefab)
                    {
                        foreach (var r in objects.Where(o => o.transform.parent == null && !o.destroyed).ToList())
                        {
                            var found = r.GetComponentsInChildrenAll().FirstOrDefault(c => type.IsInstanceOfType(c) && c != owner);
                            if (found != null)
                            {
                                return found;
                            }
                        }
                    }
                }
                var made = NewChild(owner, name).AddComponent(type);
                work.Enqueue(made);
                return made;
            }
            if (type == typeof(GameObject))
            {
                return NewChild(owner, name);
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                var child = NewChild(owner, name);
                return type == typeof(Transform) || type == typeof(RectTransform) ? child.transform : (object)child.AddComponent(type);
            }
            var asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }

        static GameObject NewChild(Component owner, string name)
        {
            building++;
            var go = new GameObject(name) { prefab = owner.gameObject.prefab };
            if (go.prefab)
            {
                objects.Remove(go);
            }
            go.transform.SetParent(owner.transform, false);
            building--;
            return go;
        }

        /// <summary>A fresh copy of an object tree; references inside the tree point at the copies.</summary>
        internal static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<object, object>();
            building++;
            var copy = CloneTree(original, null, map);
            building--;
            foreach (var pair in map.ToList())
            {
                var comp = pair.Value as Component;
                if (comp == null || comp is Transform)
                {
                    continue;
                }
                for (var t = comp.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                {
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.Name == "<gameObject>k__BackingField" || f.DeclaringType == typeof(Object))
                        {
                            continue;
                        }
                        object v = f.GetValue(comp);
                        object mapped;
                        if (v != null && map.TryGetValue(v, out mapped))
                        {
                            f.SetValue(comp, mapped);
                        }
                        else if (v is UnityEngine.Events.UnityEventBase)
                        {
                            f.SetValue(comp, Activator.CreateInstance(v.GetType()));
                        }
                        else if (v is Array && !(v is string))
                        {
                            var arr = (Array)((Array)v).Clone();
                            for (int i = 0; i < arr.Length; i++)
                            {
                                var item = arr.GetValue(i);
                                if (item != null && map.TryGetValue(item, out mapped))
                                {
                                    arr.SetValue(mapped, i);
                                }
                            }
                            f.SetValue(comp, arr);
                        }
                    }
                }
            }
            return copy;
        }

        static GameObject CloneTree(GameObject original, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(original.name);
            go.activeSelf = original.activeSelf;
            map[original] = go;
            map[original.transform] = go.transform;
            go.transform.localPosition = original.transform.localPosition;
            // Only position and scale are copied, so a RectTransform's sizeDelta starts at zero in
            // the copy; Unity's Instantiate copies every value of the transform.
            go.transform.localScale = original.transform.localScale;
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            foreach (var c in original.components)
            {
                if (c is Transform)
                {
                    continue;
                }
                // A List or [Serializable] class field stays the same instance in the original and
                // the copy. Unity's Instantiate gives the copy its own serialized lists and
                // classes.
                var copy = c.ShallowCopy();
                copy.gameObject = go;
                copy.destroyed = false;
                var mb = copy as MonoBehaviour;
                if (mb != null)
                {
                    mb.awoken = false;
                    mb.started = false;
                }
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in original.transform.children.ToList())
            {
                CloneTree(child.gameObject, go.transform, map);
            }
            return go;
        }
    }

    public class Object
    {
        internal bool destroyed;
        string objName = "";

        public string name
        {
            get { return objName; }
            set { objName = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object ? this == (Object)other : other == null && destroyed;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name;
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (!ReferenceEquals(obj, null))
            {
                Engine.destroyQueue.Add(new KeyValuePair<float, Object>(t, obj));
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? ((Component)target).gameObject;
            go.dontDestroy = true;
        }

        public static Object Instantiate(Object original)
        {
            var go = original as GameObject ?? (original as Component)?.gameObject;
            if (go == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var copy = Engine.Clone(go);
            copy.name = go.name + "(Clone)";
            if (Engine.building == 0)
            {
                Engine.AwakePending();
            }
            // Given a component, this returns the copied GameObject, whereas Unity returns the
            // copy's matching component.
            return copy;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool prefab;
        internal bool dontDestroy;
        bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            // Every object gets a RectTransform here, while a plain new GameObject in Unity has a
            // Transform.
            var t = new RectTransform();
            t.gameObject = this;
            components.Add(t);
            transform = t;
            Engine.objects.Add(this);
        }

        public Transform transform { get; private set; }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return active; }
            internal set { active = value; }
        }

        internal bool activeInHierarchy
        {
            get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            // Deactivating sends no OnDisable, which Unity sends to each enabled script that goes
            // inactive.
            active = value;
            if (value && Engine.building == 0 && !prefab)
            {
                foreach (var c in GetComponentsInChildrenAll().ToList())
                {
                    if (c.gameObject.activeInHierarchy)
                    {
                        var mb = c as MonoBehaviour;
                        if (mb != null && mb.awoken && mb.enabled)
                        {
                            Engine.Send(mb, "OnEnable");
                        }
                        Engine.AwakeComponent(c);
                    }
                }
            }
        }

        internal IEnumerable<Component> GetComponentsInChildrenAll()
        {
            foreach (var c in components.ToList())
            {
                yield return c;
            }
            foreach (var child in transform.children.ToList())
            {
                foreach (var c in child.gameObject.GetComponentsInChildrenAll())
                {
                    yield return c;
                }
            }
        }

        internal Component AddComponent(Type type)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform))
            {
                return transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (Engine.building == 0 && activeInHierarchy)
            {
                Engine.AwakeComponent(c);
            }
            return c;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        internal Component GetComponent(Type type)
        {
            foreach (var c in components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            if (Engine.IsEngineType(type) && !type.IsAbstract && typeof(Component).IsAssignableFrom(type))
            {
                // A missing engine component is added and returned here, whereas Unity's
                // GetComponent returns null when the object lacks it.
                return AddComponent(type);
            }
            return null;
        }

        internal T GetComponentInChildren<T>()
        {
            var found = GetComponentsInChildrenAll().Where(c => c.gameObject.activeInHierarchy || c.gameObject == this).OfType<T>().FirstOrDefault();
            // With nothing found, the GetComponent fallback can add an engine component to this
            // object, where Unity returns null.
            return found != null ? found : GetComponent<T>();
        }

        public static GameObject Find(string name)
        {
            return Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy && !o.prefab);
        }

        /// <summary>What SendMessage does: call a method by name on this object's scripts, with the value or, where the method takes none, without it.</summary>
        internal void SendMessage(string method, object value)
        {
            foreach (var c in components.ToList())
            {
                if (!(c is Transform) && !Engine.Send(c, method, value))
                {
                    // A method that no script has is skipped silently, whereas Unity's default
                    // options log an error for a message without a receiver. Unity also sends no
                    // message to an inactive object, which here still gets it.
                    Engine.Send(c, method);
                }
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public new string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }

        internal Component ShallowCopy()
        {
            return (Component)MemberwiseClone();
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// This is a plain field: changing it sends no OnEnable or OnDisable, which Unity's enabled
        /// property does.
        /// </summary>
        public bool enabled = true;

        public bool isActiveAndEnabled
        {
            get { return enabled && gameObject != null && gameObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine(this, routine);
            Engine.coroutines.Add(co);
            co.Tick(0f);
            return co;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            var m = Engine.FindMethod(GetType(), methodName, 0);
            return StartCoroutine((IEnumerator)m.Invoke(this, null));
        }

        public void Invoke(string methodName, float time)
        {
            Engine.invokes.Add(new InvokeTimer { owner = this, method = methodName, left = time, repeat = -1f });
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.invokes.Add(new InvokeTimer { owner = this, method = methodName, left = time, repeat = repeatRate });
        }

        public void CancelInvoke(string methodName)
        {
            foreach (var inv in Engine.invokes.Where(i => i.owner == this && i.method == methodName))
            {
                inv.done = true;
            }
        }
    }

    internal class InvokeTimer
    {
        public MonoBehaviour owner;
        public string method;
        public float left;
        public float repeat;
        public bool done;

        public void Tick(float dt)
        {
            if (done)
            {
                return;
            }
            if (owner == null)
            {
                done = true;
                return;
            }
            left -= dt;
            if (left <= 0f)
            {
                if (repeat > 0f)
                {
                    left += repeat;
                }
                else
                {
                    done = true;
                }
                Engine.Send(owner, method);
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        Func<float, bool> waiting;
        internal bool finished;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Tick(float dt)
        {
            if (finished)
            {
                return;
            }
            if (owner == null || !owner.gameObject.activeInHierarchy)
            {
                finished = true;
                return;
            }
            if (waiting != null)
            {
                if (!waiting(dt))
                {
                    return;
                }
                waiting = null;
            }
            while (stack.Count > 0)
            {
                var top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.Log("Exception in coroutine: " + e);
                    finished = true;
                    return;
                }
                if (!moved)
                {
                    stack.Pop();
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator)
                {
                    stack.Push((IEnumerator)y);
                    continue;
                }
                if (y is WaitForSeconds)
                {
                    float left = ((WaitForSeconds)y).seconds;
                    waiting = d => (left -= d) <= 0f;
                }
                else if (y is WWW)
                {
                    var www = (WWW)y;
                    waiting = d => www.isDone;
                }
                else if (y is AsyncOperation)
                {
                    var op = (AsyncOperation)y;
                    waiting = d => op.isDone;
                }
                else if (y is Coroutine)
                {
                    var other = (Coroutine)y;
                    waiting = d => other.finished;
                }
                else
                {
                    waiting = d => true;
                }
                return;
            }
            finished = true;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        internal string scene;
        bool allow = true;

        public bool isDone
        {
            get { return done; }
        }

        public float progress
        {
            // Progress is 0.9 from the start until the load, then 1; Unity's climbs from 0 toward
            // 0.9 as loading goes on.
            get { return done ? 1f : 0.9f; }
        }

        public bool allowSceneActivation
        {
            get { return allow; }
            set
            {
                allow = value;
                // Setting this to false here drops the pending load until it is set to true again;
                // Unity keeps loading in the background and only holds back activation.
                if (value && !done)
                {
                    Engine.pendingScene = this;
                    Engine.pendingSceneName = scene;
                }
                else if (!value && Engine.pendingScene == this)
                {
                    Engine.pendingScene = null;
                    Engine.pendingSceneName = null;
                }
            }
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return parentTransform; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Vector3 position
        {
            // The world position is the plain sum of local positions, with no rotation or scale
            // applied, whereas Unity applies the parents' rotation and scale.
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            var world = position;
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = p;
            if (p != null)
            {
                p.children.Add(this);
                if (gameObject.prefab && !p.gameObject.prefab)
                {
                    gameObject.prefab = false;
                }
            }
            if (worldPositionStays)
            {
                position = world;
            }
            if (p != null && Engine.building == 0 && gameObject.activeInHierarchy)
            {
                Engine.AwakePending();
            }
        }

        /// <summary>Finds a child by name or path; a child the view does not hold comes back as a blank one.</summary>
        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                var next = t.children.FirstOrDefault(c => c.gameObject.name == part);
                if (next == null)
                {
                    // Unity's Find returns null when the child is missing.
                    var go = new GameObject(part) { prefab = gameObject.prefab };
                    if (go.prefab)
                    {
                        Engine.objects.Remove(go);
                    }
                    go.transform.parentTransform = t;
                    t.children.Add(go.transform);
                    next = go.transform;
                }
                t = next;
            }
            return t;
        }

        public void SetSiblingIndex(int index)
        {
            if (parentTransform == null)
            {
                return;
            }
            var list = parentTransform.children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        public Vector3 InverseTransformPoint(Vector3 worldPoint)
        {
            // This only subtracts the position; Unity also undoes rotation and scale.
            return worldPoint - position;
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero
        {
            get { return new Vector2(0f, 0f); }
        }

        public static implicit operator Vector2(Vector3 v)
        {
            return new Vector2(v.x, v.y);
        }

        public static implicit operator Vector3(Vector2 v)
        {
            return new Vector3(v.x, v.y, 0f);
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero
        {
            get { return new Vector3(0f, 0f, 0f); }
        }

        public static Vector3 one
        {
            get { return new Vector3(1f, 1f, 1f); }
        }

        public Vector3 normalized
        {
            get
            {
                float m = (float)Math.Sqrt(x * x + y * y + z * z);
                return m > 1e-5f ? new Vector3(x / m, y / m, z / m) : zero;
            }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public Color(float r, float g, float b) : this(r, g, b, 1f)
        {
        }
    }

    public struct Color32
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static implicit operator Color(Color32 c)
        {
            return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public static class Mathf
    {
        public static float Abs(float f) { return Math.Abs(f); }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Math.Max(0f, Math.Min(1f, t)); }
        public static float Max(float a, float b) { return Math.Max(a, b); }
        public static int Max(int a, int b) { return Math.Max(a, b); }
        public static float Min(float a, float b) { return Math.Min(a, b); }
        public static int Min(int a, int b) { return Math.Min(a, b); }
    }

    public static class Random
    {
        static readonly System.Random rng = new System.Random();

        public static int Range(int min, int max)
        {
            return max <= min ? min : rng.Next(min, max);
        }

        public static float Range(float min, float max)
        {
            // The result never reaches max, whereas Unity's float Range can return max itself.
            return min + (float)rng.NextDouble() * (max - min);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public enum KeyCode
    {
        A,
        D,
        E,
        F,
        Keypad1,
    }

    /// <summary>No keyboard or mouse here: nothing is ever pressed.</summary>
    public static class Input
    {
        public static Vector3 mousePosition
        {
            get { return Vector3.zero; }
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return false;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return false;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The height is fixed here, while Unity reports the current screen height in pixels.
        /// </summary>
        public static int height = 1920;
    }

    public class Camera : Behaviour
    {
        static Camera mainCamera;

        public static Camera main
        {
            // A camera is made on first use here, while Unity returns the enabled camera tagged
            // MainCamera, or null if there is none.
            get { return mainCamera ?? (mainCamera = new GameObject("Main Camera").AddComponent<Camera>()); }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            // The point comes back unchanged, while Unity projects it through the camera.
            return position;
        }
    }

    public enum SystemLanguage
    {
        Arabic,
        Chinese,
        ChineseTraditional,
        English,
        French,
        German,
        Japanese,
        Korean,
        Portuguese,
        Russian,
        Spanish,
        Turkish,
        Ukrainian,
        Vietnamese,
    }

    public static class Application
    {
        /// <summary>Where PlayerPrefs and the save files live: the host's argument or GAME_DATA.</summary>
        public static string persistentDataPath = Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_DATA") ?? Path.Combine(Path.GetTempPath(), "game-data"));
        public static string dataPath = Environment.GetEnvironmentVariable("GAME_ASSETS") ?? "Assets";
        /// <summary>
        /// This stays English unless it is set, while Unity reports the device's language.
        /// </summary>
        public static SystemLanguage systemLanguage = SystemLanguage.English;

        public static void OpenURL(string url)
        {
            // The URL is only logged here, while Unity opens it.
            Debug.Log("Application.OpenURL " + url);
        }
    }

    /// <summary>Kept in a file under Application.persistentDataPath, so a restart resumes the game.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        static Dictionary<string, string> Values
        {
            get
            {
                string file = FilePath;
                if (values == null || loadedFrom != file)
                {
                    loadedFrom = file;
                    values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
                }
                return values;
            }
        }

        static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); }
        }

        static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            string v;
            int i;
            return Values.TryGetValue(key, out v) && int.TryParse(v, out i) ? i : defaultValue;
        }

        public static string GetString(string key)
        {
            return GetString(key, "");
        }

        public static string GetString(string key, string defaultValue)
        {
            string v;
            return Values.TryGetValue(key, out v) ? v : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value.ToString();
            // Each set writes the whole file at once, whereas Unity writes PlayerPrefs to disk on
            // PlayerPrefs.Save or at quit.
            Save();
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            Save();
        }
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            return Engine.LoadResource(path, null);
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            return Engine.LoadResource(path, systemTypeInstance);
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Engine.LoadResource(path, typeof(T));
        }
    }

    public class TextAsset : Object
    {
        public byte[] bytes { get; internal set; }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    /// <summary>A blank texture: images keep only their size.</summary>
    public class Texture2D : Texture
    {
        Texture2D() : this(1, 1)
        {
        }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public byte[] EncodeToJPG()
        {
            // Both encoders return an empty array here, while Unity's return the texture encoded
            // as JPG or PNG bytes.
            return new byte[0];
        }

        public byte[] EncodeToPNG()
        {
            return new byte[0];
        }
    }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // The rect and pivot are ignored here, while Unity cuts the sprite from that rect of
            // the texture around that pivot.
            return new Sprite { name = texture.name };
        }
    }

    public class AudioClip : Object
    {
    }

    /// <summary>Sound is a device: the source keeps what is set on it and plays nothing.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool playOnAwake;
        public float volume = 1f;

        public void Play()
        {
        }

        public void PlayOneShot(AudioClip clip)
        {
        }

        public void Stop()
        {
        }
    }

    public class Canvas : Behaviour
    {
        public bool overrideSorting;
    }

    /// <summary>
    /// Plays no clips; like the views' clips it sends the animation event that its view names for a
    /// "status" value (e.g. -1: OnCloseAnimationFinshied) one frame after the value is set.
    /// </summary>
    public class Animator : Behaviour
    {
        internal readonly Dictionary<int, string> events = new Dictionary<int, string>();
        public float speed = 1f;

        public void SetBool(string name, bool value)
        {
        }

        public void SetInteger(string name, int value)
        {
            string message;
            if (name == "status" && events.TryGetValue(value, out message))
            {
                var go = gameObject;
                Engine.nextFrame.Add(() =>
                {
                    if (go != null)
                    {
                        go.SendMessage(message, null);
                    }
                });
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    /// <summary>Reads public fields of [Serializable] classes, as Unity's JsonUtility does.</summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static string ToJson(object obj)
        {
            // System.Text.Json also writes public properties and skips private [SerializeField]
            // fields, whereas Unity's JsonUtility writes those fields and no properties.
            return JsonSerializer.Serialize(obj, obj.GetType(), options);
        }

        public static T FromJson<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, options);
        }
    }

    /// <summary>A real HTTP GET (routed by the standard http_proxy setting); file:/// reads a file.</summary>
    public class WWW : IEnumerator, IDisposable
    {
        static readonly System.Net.Http.HttpClient client = new System.Net.Http.HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly System.Threading.Tasks.Task task;
        byte[] data;

        public WWW(string url)
        {
            Debug.Log("WWW GET " + url);
            task = System.Threading.Tasks.Task.Run(async () =>
            {
                try
                {
                    if (url.StartsWith("file://"))
                    {
                        data = File.ReadAllBytes(url.Substring("file://".Length));
                    }
                    else
                    {
                        var response = await client.GetAsync(url);
                        data = await response.Content.ReadAsByteArrayAsync();
                        if (!response.IsSuccessStatusCode)
                        {
                            error = ((int)response.StatusCode) + " " + response.ReasonPhrase;
                        }
                    }
                }
                catch (Exception e)
                {
                    error = e.GetBaseException().Message;
                }
            });
        }

        public bool isDone
        {
            get { return task.IsCompleted; }
        }

        public string error { get; private set; }

        public string text
        {
            get { task.Wait(); return data == null ? "" : System.Text.Encoding.UTF8.GetString(data); }
        }

        public Texture2D texture
        {
            // This always returns a blank 8×8 texture, whereas Unity decodes the downloaded JPG or
            // PNG into it.
            get { task.Wait(); return new Texture2D(8, 8); }
        }

        public void Dispose()
        {
            data = null;
        }

        object IEnumerator.Current
        {
            get { return null; }
        }

        bool IEnumerator.MoveNext()
        {
            return !isDone;
        }

        void IEnumerator.Reset()
        {
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            Engine.pendingSceneName = sceneName;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation { scene = sceneName };
            Engine.pendingScene = op;
            Engine.pendingSceneName = sceneName;
            return op;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        public abstract void RemoveAllListeners();
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public override void RemoveAllListeners()
        {
            listeners.Clear();
        }

        public void Invoke()
        {
            foreach (var l in listeners.ToList())
            {
                l();
            }
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            listeners.Add(call);
        }

        public override void RemoveAllListeners()
        {
            listeners.Clear();
        }

        public void Invoke(T0 arg)
        {
            foreach (var l in listeners.ToList())
            {
                l(arg);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }

    public interface IBeginDragHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }
}
