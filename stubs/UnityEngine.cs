// Stand-in for the Unity engine (UnityEngine): not Unity, which is not rebuilt, but the members
// that the game's scripts call and a small frame loop (Awake, Start, FixedUpdate, Update,
// LateUpdate, OnDestroy, coroutines, Destroy and LoadScene at the frame's end) that the host drives through
// Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class Object
    {
        internal bool dead;
        internal bool keep;

        public string name { get; set; }

        public static implicit operator bool(Object o)
        {
            return !(o is null) && !o.dead;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aAlive = a, bAlive = b;
            if (!aAlive || !bAlive)
            {
                return !aAlive && !bAlive;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Instantiate(original, position, rotation, null);
        }

        /// <summary>
        /// Only a GameObject original is cloned here, since a component cast with as GameObject
        /// gives null; Unity also takes a component and returns the matching component on the copy.
        /// Only public fields are copied, while Unity also copies private fields marked
        /// SerializeField.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            GameObject clone = Engine.Clone(original as GameObject);
            clone.name = original.name + "(Clone)";
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            if (parent != null)
            {
                clone.transform.SetParent(parent);
            }
            Engine.AwakeAll(clone);
            return clone as T;
        }

        /// <summary>
        /// Destroying a lone component here only detaches it and never calls its OnDestroy, which
        /// Unity does call for an awoken behaviour.
        /// </summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj is not null)
            {
                Engine.destroying.Add((obj, Time.time + t));
            }
        }

        public static void DontDestroyOnLoad(Object obj)
        {
            obj.keep = true;
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool prefab;
        bool active = true;

        public Transform transform { get; private set; }

        public GameObject(string name) : this(name, new Type[0])
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            this.components.Add(transform);
            Engine.objects.Add(this);
            foreach (Type type in components.Where(t => t != typeof(RectTransform)))
            {
                AddComponent(type);
            }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// No OnEnable or OnDisable is called here, unlike Unity; turning an object off also leaves
        /// Awake state untouched.
        /// </summary>
        public void SetActive(bool value)
        {
            active = value;
            if (value)
            {
                Engine.AwakeAll(this);
            }
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            if (activeInHierarchy || prefab)
            {
                found.AddRange(components.OfType<T>());
                foreach (Transform child in transform.children)
                {
                    found.AddRange(child.gameObject.GetComponentsInChildren<T>());
                }
            }
            return found.ToArray();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T) AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component component = Attach((Component) Activator.CreateInstance(type));
            Engine.AwakeAll(this);
            return component;
        }

        internal Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                Engine.behaviours.Add(behaviour);
            }
            return component;
        }

        /// <summary>
        /// Only an exact name matches here; Unity also accepts a slash-separated path through the
        /// hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            return Engine.objects.FirstOrDefault(o => !o.prefab && o.name == name && o && o.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field here, so switching it calls no OnEnable or OnDisable, which Unity's
        /// enabled property does.
        /// </summary>
        public bool enabled = true;
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal float wakeAt;
        internal int frame;
        internal bool done;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { owner = this };
            coroutine.stack.Push(routine);
            Engine.Resume(coroutine);
            if (!coroutine.done)
            {
                Engine.coroutines.Add(coroutine);
            }
            return coroutine;
        }
    }

    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        /// <summary>
        /// Stored as given and never combined with the parent's rotation, and children do not turn
        /// with it, unlike Unity.
        /// </summary>
        public Quaternion rotation = Quaternion.identity;

        /// <summary>
        /// Only the parent's position is added; Unity also applies the parent's rotation and scale,
        /// so world positions differ when a parent is rotated or scaled.
        /// </summary>
        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value); }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetParent(Transform newParent)
        {
            SetParent(newParent, true);
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = world;
            }
            if (newParent != null && newParent.gameObject.prefab && !gameObject.prefab)
            {
                Engine.MakePrefab(gameObject);
            }
        }

        public void SetSiblingIndex(int index)
        {
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
                parentTransform.children.Insert(Mathf.Min(index, parentTransform.children.Count), this);
            }
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Time
    {
        internal static float now;
        internal static float levelLoad;

        public static float time
        {
            get { return now; }
        }

        /// <summary>
        /// Always the fixed step here, so every frame reports the same delta; Unity reports the
        /// time the last frame actually took.
        /// </summary>
        public static float deltaTime
        {
            get { return Engine.step; }
        }

        public static float timeSinceLevelLoad
        {
            get { return now - levelLoad; }
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }
    }

    public enum SystemLanguage
    {
        English, French, German, Italian, Portuguese, Russian, Spanish, Unknown
    }

    public static class Application
    {
        public static int targetFrameRate;
        /// <summary>
        /// A fixed value here; Unity reads it from the player settings of the build.
        /// </summary>
        public static string version = "1.0";

        /// <summary>
        /// Only seven languages map here and every other culture gives Unknown, while Unity's enum
        /// names many more languages.
        /// </summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
                {
                    case "en": return SystemLanguage.English;
                    case "fr": return SystemLanguage.French;
                    case "de": return SystemLanguage.German;
                    case "it": return SystemLanguage.Italian;
                    case "pt": return SystemLanguage.Portuguese;
                    case "ru": return SystemLanguage.Russian;
                    case "es": return SystemLanguage.Spanish;
                    default: return SystemLanguage.Unknown;
                }
            }
        }

        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(Engine.dataPath);
                return Engine.dataPath;
            }
        }
    }

    public enum KeyCode
    {
        Space, UpArrow, DownArrow, RightArrow, LeftArrow
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key)
        {
            return Engine.keysDown.Contains(key);
        }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>
        /// System.Text.Json writes public properties as well as public fields and skips private
        /// fields marked SerializeField, so output can differ from Unity's JsonUtility.
        /// </summary>
        public static string ToJson(object obj)
        {
            return JsonSerializer.Serialize(obj, obj.GetType(), options);
        }

        public static T FromJson<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, options);
        }
    }

    /// <summary>
    /// The host's side of the stand-in: the scene builders, the frame loop, input and pauses.
    /// </summary>
    public static class Engine
    {
        public static float step = 1f / 60f;
        public static string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "game");
        public static Dictionary<int, Action> scenes = new Dictionary<int, Action>();

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<(Object target, float at)> destroying = new List<(Object, float)>();
        internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int frameCount;
        static int? sceneToLoad;

        /// <summary>The scene's active objects, prefabs left out.</summary>
        public static IEnumerable<GameObject> Objects
        {
            get { return objects.Where(o => !o.prefab && o && o.activeInHierarchy).ToList(); }
        }

        /// <summary>Makes an object that is kept out of the scene, as a prefab asset is.</summary>
        public static GameObject Prefab(string name)
        {
            GameObject go = new GameObject(name);
            MakePrefab(go);
            return go;
        }

        public static void Press(KeyCode key)
        {
            keysDown.Add(key);
        }

        /// <summary>Destroys every object, kept ones too, and loads the scene at time zero.</summary>
        public static void Start(int scene)
        {
            foreach (GameObject go in objects.ToList())
            {
                Kill(go);
            }
            behaviours.Clear();
            coroutines.Clear();
            destroying.Clear();
            keysDown.Clear();
            Time.now = 0f;
            Load(scene);
        }

        public static void Run(float seconds)
        {
            int frames = Mathf.FloorToInt(seconds / step + 0.5f);
            for (int i = 0; i < frames; i++)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            frameCount++;
            Time.now += step;
            foreach (MonoBehaviour b in Live())
            {
                if (!b.awoken)
                {
                    b.awoken = true;
                    Call(b, "Awake");
                }
            }
            foreach (MonoBehaviour b in Live())
            {
                if (!b.started && b.enabled)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            }
            Call("FixedUpdate");
            Call("Update");
            foreach (Coroutine c in coroutines.ToList())
            {
                if (!c.owner || !c.owner.gameObject.activeInHierarchy)
                {
                    c.done = true;
                }
                else if (c.frame < frameCount && Time.now >= c.wakeAt)
                {
                    Resume(c);
                }
            }
            coroutines.RemoveAll(c => c.done);
            Call("LateUpdate");
            keysDown.Clear();
            foreach (var d in destroying.Where(d => d.at <= Time.now).ToList())
            {
                destroying.Remove(d);
                Kill(d.target);
            }
            behaviours.RemoveAll(b => !b);
            if (sceneToLoad.HasValue)
            {
                int scene = sceneToLoad.Value;
                sceneToLoad = null;
                foreach (GameObject go in objects.Where(o => !o.prefab && o.transform.parent == null && !o.keep).ToList())
                {
                    Kill(go);
                }
                Load(scene);
            }
        }

        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour b in Live())
            {
                Call(b, "OnApplicationPause", paused);
            }
        }

        internal static void LoadScene(int index)
        {
            if (!scenes.ContainsKey(index))
            {
                Debug.LogError("Scene with build index " + index + " could not be loaded: it is not in the build.");
                return;
            }
            sceneToLoad = index;
        }

        /// <summary>The host registers its scenes by index only, so no name is in the build.</summary>
        internal static void LoadScene(string name)
        {
            Debug.LogError("Scene '" + name + "' could not be loaded: it is not in the build.");
        }

        static void Load(int scene)
        {
            Time.levelLoad = Time.now;
            scenes[scene]();
        }

        static List<MonoBehaviour> Live()
        {
            return behaviours.Where(b => b && !b.gameObject.prefab && b.gameObject.activeInHierarchy).ToList();
        }

        static void Call(string method)
        {
            foreach (MonoBehaviour b in Live())
            {
                if (b.started && b.enabled && b)
                {
                    Call(b, method);
                }
            }
        }

        static void Call(MonoBehaviour b, string name, params object[] args)
        {
            Type type = b.GetType();
            if (!methods.TryGetValue((type, name), out MethodInfo method))
            {
                method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                methods[(type, name)] = method;
            }
            if (method == null || !b)
            {
                return;
            }
            try
            {
                method.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
            }
        }

        public static void Report(Exception e)
        {
            Console.WriteLine(e.GetType().Name + ": " + e.Message);
            Console.WriteLine(e.StackTrace?.Split('\n').FirstOrDefault()?.Trim());
        }

        internal static void Resume(Coroutine c)
        {
            try
            {
                while (c.stack.Count > 0)
                {
                    IEnumerator top = c.stack.Peek();
                    if (!top.MoveNext())
                    {
                        c.stack.Pop();
                        continue;
                    }
                    c.frame = frameCount;
                    c.wakeAt = 0f;
                    if (top.Current is WaitForSeconds wait)
                    {
                        c.wakeAt = Time.now + wait.seconds;
                    }
                    else if (top.Current is IEnumerator nested)
                    {
                        c.stack.Push(nested);
                        continue;
                    }
                    return;
                }
            }
            catch (Exception e)
            {
                Report(e);
            }
            c.done = true;
        }

        internal static void AwakeAll(GameObject go)
        {
            if (go.prefab || !go.activeInHierarchy)
            {
                return;
            }
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (!b.awoken)
                {
                    b.awoken = true;
                    Call(b, "Awake");
                }
            }
            foreach (Transform child in go.transform.children.ToList())
            {
                AwakeAll(child.gameObject);
            }
        }

        internal static void MakePrefab(GameObject go)
        {
            go.prefab = true;
            foreach (Transform child in go.transform.children)
            {
                MakePrefab(child.gameObject);
            }
        }

        static void Kill(Object target)
        {
            if (target.dead)
            {
                return;
            }
            if (target is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList())
                {
                    Kill(child.gameObject);
                }
                go.transform.parent?.children.Remove(go.transform);
                foreach (Component c in go.components)
                {
                    if (c is MonoBehaviour b && b.awoken)
                    {
                        Call(b, "OnDestroy");
                    }
                    c.dead = true;
                }
                objects.Remove(go);
            }
            else if (target is Component c)
            {
                c.gameObject.components.Remove(c);
            }
            target.dead = true;
        }

        /// <summary>
        /// Clones a hierarchy as Unity does: new component instances, public fields copied, lists
        /// and arrays copied, and references into the original hierarchy pointed at the clone.
        /// </summary>
        internal static GameObject Clone(GameObject original)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<(Component from, Component to)> pairs = new List<(Component, Component)>();
            GameObject clone = CloneTree(original, map, pairs);
            foreach (var pair in pairs)
            {
                for (Type type = pair.from.GetType(); type != typeof(Object); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    {
                        field.SetValue(pair.to, Map(field.GetValue(pair.from), map));
                    }
                }
            }
            return clone;
        }

        static GameObject CloneTree(GameObject original, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            Type[] rect = original.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0];
            GameObject clone = new GameObject(original.name, rect);
            clone.SetActive(original.activeSelf);
            map[original] = clone;
            map[original.transform] = clone.transform;
            pairs.Add((original.transform, clone.transform));
            foreach (Component c in original.components.Where(c => !(c is Transform)))
            {
                Component copy = clone.Attach((Component) Activator.CreateInstance(c.GetType()));
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in original.transform.children)
            {
                CloneTree(child.gameObject, map, pairs).transform.SetParent(clone.transform, false);
            }
            return clone;
        }

        static object Map(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o && map.TryGetValue(o, out Object mapped))
            {
                return mapped;
            }
            if (value is Array array)
            {
                Array copy = (Array) array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(Map(array.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList) Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(Map(item, map));
                }
                return copy;
            }
            return value;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex)
        {
            Engine.LoadScene(sceneBuildIndex);
        }

        public static void LoadScene(string sceneName)
        {
            Engine.LoadScene(sceneName);
        }
    }
}
