// Stand-in for the Unity engine: objects, game objects, transforms, behaviours, the player loop, time, input,
// scenes and resources. Only what the game's scripts call, plus the EngineHost driver for the host and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Imitates the Unity core so game scripts can run without the engine. It covers an Object type
    /// that compares equal to null once destroyed, GameObject and Component trees, a player loop,
    /// and static Time, Input, Application and Resources. EngineHost drives it: Build and LoadScene
    /// create objects and then awaken them. Each Step calls Start, Update, the coroutines, the
    /// component ticks and OnGUI, then runs the due destroys, any pending scene load and the quit
    /// handling, and advances time by a fixed 1/60 second. Instantiate clones object trees by
    /// reflection and remaps references inside the copy.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute { }

    public enum Space { World, Self }

    public class Object
    {
        [NonSerialized] internal bool bDestroyed;
        string strName = string.Empty;

        public virtual string name { get { return strName; } set { strName = value; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.bDestroyed; }
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object o) { return o is Object other ? this == other : (o == null && IsNull(this)); }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static void Destroy(Object obj, float t = 0f) { EngineHost.Destroy(obj, t); }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject gobj = target is Component cmp ? cmp.gameObject : target as GameObject;
            if (gobj != null) gobj.transform.root.gameObject.bKeep = true;
        }

        public static Object Instantiate(Object original) { return EngineHost.Clone(original, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return EngineHost.Clone(original, t => { t.position = position; t.rotation = rotation; });
        }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation);
        }
    }

    public sealed class GameObject : Object
    {
        internal static List<GameObject> listAll = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        internal bool bActiveSelf = true;
        internal bool bAsset;
        internal bool bKeep;

        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            Attach(new Transform());
            listAll.Add(this);
            EngineHost.listBuilt?.Add(this);
        }

        // Every live scene object in creation order (prefabs and other assets are not in the scene).
        internal static IEnumerable<GameObject> All { get { return listAll.Where(g => !g.bDestroyed && !g.bAsset).ToArray(); } }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return bActiveSelf; } }
        public bool activeInHierarchy
        {
            get { return bActiveSelf && !bDestroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (bActiveSelf == value) return;
            bool bWas = activeInHierarchy;
            bActiveSelf = value;
            // Awake and OnEnable run only once per behaviour here, because AwakenComponent skips
            // anything already awoken. Reactivating an object therefore does not call OnEnable
            // again, unlike Unity, which calls it on each activation.
            if (!bWas && activeInHierarchy && !EngineHost.Building) EngineHost.Awaken(this);
            else if (bWas && !activeInHierarchy) EngineHost.Deactivate(this);
        }

        internal void Attach(Component cmp)
        {
            cmp.gobj = this;
            components.Add(cmp);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) || type == typeof(Transform))
            {
                if (type == typeof(RectTransform) && !(transform is RectTransform)) transform.ReplaceWith(new RectTransform());
                return transform;
            }
            Component cmp = (Component)Activator.CreateInstance(type, true);
            Attach(cmp);
            EngineHost.Register(cmp);
            if (!EngineHost.Building && activeInHierarchy && !bAsset) EngineHost.AwakenComponent(cmp);
            return cmp;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component cmp in components) if (type.IsInstanceOfType(cmp) && !cmp.bDestroyed) return cmp;
            return null;
        }
        public T[] GetComponents<T>() { return components.Where(c => !c.bDestroyed).OfType<T>().ToArray(); }
        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default(T);
            T found = GetComponent<T>();
            if (found != null && !(found is Object o && o == null)) return found;
            foreach (Transform child in transform)
            {
                found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        // Calls the named method (any visibility, 0 or 1 parameter) on each behaviour of this object.
        public void SendMessage(string methodName, object value = null)
        {
            foreach (Component cmp in components.ToArray())
            {
                // A method that no behaviour has is skipped silently, unlike Unity, whose default
                // SendMessage options log an error when nothing receives the message.
                if (cmp is MonoBehaviour mb && !mb.bDestroyed) EngineHost.Call(mb, methodName, value);
            }
        }

        /// <summary>
        /// Matches the exact name only, unlike Unity, which also accepts a "parent/child" path
        /// here.
        /// </summary>
        public static GameObject Find(string name)
        {
            return All.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
        /// <summary>
        /// An unknown tag just gives an empty array, unlike Unity, which throws for a tag that is
        /// not defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return All.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject gobj;

        public GameObject gameObject { get { return gobj; } }
        public Transform transform { get { return gobj.transform; } }
        public string tag { get { return gobj.tag; } set { gobj.tag = value; } }
        public override string name { get { return gobj.name; } set { gobj.name = value; } }

        public T GetComponent<T>() { return gobj.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return gobj.GetComponentInChildren<T>(); }
        public T[] GetComponents<T>() { return gobj.GetComponents<T>(); }
        public void SendMessage(string methodName, object value = null) { gobj.SendMessage(methodName, value); }

        // Called by the player loop once a frame for components of active objects (enabled ones, for behaviours).
        internal virtual void OnTick() { }
        // Called when the component's object stops being active in the hierarchy.
        internal virtual void OnDeactivated() { }
        // Called on a fresh copy made by Instantiate, after its fields were copied.
        internal virtual void OnCloned() { }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Setting enabled only gates the player loop and calls neither OnEnable nor OnDisable,
        /// unlike Unity, which calls them when the value changes.
        /// </summary>
        public bool enabled { get; set; } = true;
        public bool isActiveAndEnabled { get { return enabled && gameObject.activeInHierarchy; } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal object waitFor;
        internal float fWaitUntil;
        internal bool bDone;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool bAwoken;
        [NonSerialized] internal bool bStarted;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine co = new Coroutine { owner = this };
            co.stack.Push(routine);
            EngineHost.listCoroutines.Add(co);
            EngineHost.Advance(co);
            return co;
        }
        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo method = EngineHost.FindMethod(GetType(), methodName);
            return StartCoroutine((IEnumerator)method.Invoke(this, null));
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Vector3 v3LocalPosition;
        internal Quaternion qLocalRotation = Quaternion.identity;
        internal Vector3 v3LocalScale = Vector3.one;
        [NonSerialized] internal Transform trParent;
        [NonSerialized] internal List<Transform> listChildren = new List<Transform>();

        public Vector3 localPosition { get { return v3LocalPosition; } set { v3LocalPosition = value; } }
        public Quaternion localRotation { get { return qLocalRotation; } set { qLocalRotation = value; } }
        public Vector3 localScale { get { return v3LocalScale; } set { v3LocalScale = value; } }
        public Vector3 localEulerAngles { get { return qLocalRotation.eulerAngles; } set { qLocalRotation = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return trParent == null ? v3LocalPosition : trParent.TransformPoint(v3LocalPosition); }
            set { v3LocalPosition = trParent == null ? value : trParent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return trParent == null ? qLocalRotation : trParent.rotation * qLocalRotation; }
            set { qLocalRotation = trParent == null ? value : Quaternion.Inverse(trParent.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale { get { return trParent == null ? v3LocalScale : Vector3.Scale(trParent.lossyScale, v3LocalScale); } }

        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public Transform parent { get { return trParent; } set { SetParent(value, true); } }
        public Transform root { get { return trParent == null ? this : trParent.root; } }
        public int childCount { get { return listChildren.Count; } }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 v3Pos = position;
            Quaternion qRot = rotation;
            trParent?.listChildren.Remove(this);
            trParent = newParent;
            newParent?.listChildren.Add(this);
            if (worldPositionStays)
            {
                position = v3Pos;
                rotation = qRot;
            }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 v3 = v3LocalPosition + qLocalRotation * Vector3.Scale(v3LocalScale, point);
            return trParent == null ? v3 : trParent.TransformPoint(v3);
        }
        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 v3 = trParent == null ? point : trParent.InverseTransformPoint(point);
            v3 = Quaternion.Inverse(qLocalRotation) * (v3 - v3LocalPosition);
            return new Vector3(Div(v3.x, v3LocalScale.x), Div(v3.y, v3LocalScale.y), Div(v3.z, v3LocalScale.z));
        }
        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        public void Translate(Vector3 translation, Space relativeTo = Space.Self)
        {
            position += relativeTo == Space.Self ? rotation * translation : translation;
        }

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) qLocalRotation = qLocalRotation * q;
            else rotation = q * rotation;
        }
        public void Rotate(float x, float y, float z, Space relativeTo = Space.Self) { Rotate(new Vector3(x, y, z), relativeTo); }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 v3Dir = worldPosition - position;
            if (v3Dir != Vector3.zero) rotation = Quaternion.LookRotation(v3Dir, Vector3.up);
        }

        // Finds a child by name or "a/b" path, inactive children included.
        public Transform Find(string path)
        {
            Transform tr = this;
            foreach (string strPart in path.Split('/'))
            {
                tr = tr.listChildren.FirstOrDefault(c => c != null && c.gameObject.name == strPart);
                if (tr == null) return null;
            }
            return tr;
        }

        public IEnumerator GetEnumerator() { return listChildren.Where(c => c != null).ToList().GetEnumerator(); }

        // Swaps this transform for another kind (a RectTransform), keeping pose, parent and children.
        internal void ReplaceWith(Transform other)
        {
            other.v3LocalPosition = v3LocalPosition;
            other.qLocalRotation = qLocalRotation;
            other.v3LocalScale = v3LocalScale;
            other.gobj = gobj;
            other.trParent = trParent;
            other.listChildren = listChildren;
            if (trParent != null) trParent.listChildren[trParent.listChildren.IndexOf(this)] = other;
            foreach (Transform child in listChildren) child.trParent = other;
            gobj.components[0] = other;
        }
    }

    public class RectTransform : Transform { }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
        public byte[] bytes { get; internal set; }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float fSeconds;
        public WaitForSeconds(float seconds) { fSeconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool bDone;
        internal float fProgress;
        public virtual bool isDone { get { return bDone; } }
        public virtual float progress { get { return fProgress; } }
        public bool allowSceneActivation { get; set; } = true;
    }

    public static class Time
    {
        internal const float FRAME = 1f / 60f;
        public static float timeScale = 1f;
        public static float deltaTime { get; internal set; } = FRAME;
        /// <summary>
        /// Always one 60th of a second, unlike Unity, where it is the real duration of the last
        /// frame. realtimeSinceStartup likewise advances by this fixed step each frame rather than
        /// by wall-clock time.
        /// </summary>
        public static float unscaledDeltaTime { get { return FRAME; } }
        public static float fixedDeltaTime = 0.02f;
        public static float time { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
    }

    public static class Input
    {
        static HashSet<KeyCode> setHeld = new HashSet<KeyCode>();
        static HashSet<KeyCode> setHeldBefore = new HashSet<KeyCode>();
        static bool[] aMouse = new bool[3];

        public static bool GetKey(KeyCode key) { return setHeld.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return setHeld.Contains(key) && !setHeldBefore.Contains(key); }
        public static bool GetMouseButton(int button) { return aMouse[button]; }

        // Set by the host or a test: the state the scripts read.
        public static void SetKey(KeyCode key, bool bDown) { if (bDown) setHeld.Add(key); else setHeld.Remove(key); }
        public static void SetMouseButton(int button, bool bDown) { aMouse[button] = bDown; }

        internal static void EndFrame() { setHeldBefore = new HashSet<KeyCode>(setHeld); }
        internal static void Clear() { setHeld.Clear(); setHeldBefore.Clear(); aMouse = new bool[3]; }
    }

    public static class Application
    {
        internal static bool bQuitRequested;
        internal static bool bQuitCancelled;
        /// <summary>
        /// Settable here, unlike Unity's read-only dataPath.
        /// </summary>
        public static string dataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Game_Data");

        public static void Quit() { bQuitRequested = true; }
        public static void CancelQuit() { bQuitCancelled = true; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        /// <summary>
        /// Draws nothing, unlike Unity, which shows the ray in the editor's Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class Resources
    {
        static Dictionary<string, Object> dictAssets = new Dictionary<string, Object>();

        // The host registers prefabs and other assets under their Resources path; a game object leaves the scene.
        public static void Register(string path, Object asset)
        {
            if (asset is GameObject gobj) EngineHost.MarkAsset(gobj);
            dictAssets[path] = asset;
        }

        public static Object Load(string path)
        {
            if (dictAssets.TryGetValue(path, out Object found)) return found;
            string strBase = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            Object asset = null;
            if (File.Exists(strBase + ".csv")) asset = LoadText(strBase + ".csv");
            else if (File.Exists(strBase + ".txt")) asset = LoadText(strBase + ".txt");
            else if (File.Exists(strBase + ".wav")) asset = AudioClip.FromWav(strBase + ".wav");
            if (asset != null) dictAssets[path] = asset;
            return asset;
        }

        static TextAsset LoadText(string file)
        {
            return new TextAsset { name = Path.GetFileNameWithoutExtension(file), text = File.ReadAllText(file), bytes = File.ReadAllBytes(file) };
        }
    }

    // The part of the engine that runs the game: scenes, the player loop, destroys and quitting.
    public static class EngineHost
    {
        static Dictionary<string, Action> dictScenes = new Dictionary<string, Action>();
        static List<Component> listComponents = new List<Component>();
        internal static List<Coroutine> listCoroutines = new List<Coroutine>();
        internal static List<GameObject> listBuilt;
        static List<(Object obj, float fDue)> listDestroy = new List<(Object, float)>();
        static Dictionary<(Type, string), MethodInfo> dictMethods = new Dictionary<(Type, string), MethodInfo>();
        static SceneLoad loadPending;

        public static bool HasQuit { get; private set; }
        public static string SceneName { get; private set; } = string.Empty;
        public static List<Exception> Errors { get; } = new List<Exception>();
        public static event Action<string> SceneLoaded;
        internal static bool Building { get { return listBuilt != null; } }
        // Every live scene object that is active in the hierarchy, in creation order.
        public static IEnumerable<GameObject> Objects { get { return GameObject.All.Where(g => g.activeInHierarchy); } }

        public static void RegisterScene(string name, Action build) { dictScenes[name] = build; }

        // Builds objects as a scene does: Awake runs once everything is built, in creation order.
        public static void Build(Action build)
        {
            List<GameObject> listOuter = listBuilt;
            listBuilt = new List<GameObject>();
            List<GameObject> listMine = listBuilt;
            try { build(); }
            finally { listBuilt = listOuter; }
            foreach (GameObject gobj in listMine) if (!gobj.bAsset && gobj.activeInHierarchy) Awaken(gobj);
        }

        // Destroys every object but the kept roots and builds the named scene (an unknown name gives an empty scene).
        public static void LoadScene(string name)
        {
            foreach (GameObject gobj in GameObject.All) if (gobj.transform.root.gameObject.bKeep == false) DestroyNow(gobj);
            SceneName = name;
            if (dictScenes.TryGetValue(name, out Action build)) Build(build);
            SceneLoaded?.Invoke(name);
        }

        public static void RunInitializeMethods(Assembly assembly)
        {
            foreach (Type type in assembly.GetTypes())
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    if (method.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>() != null) method.Invoke(null, null);
        }

        // One frame of the player loop.
        public static void Step()
        {
            if (HasQuit) return;
            Time.deltaTime = Time.FRAME * Time.timeScale;
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (mb.bStarted || !mb.bAwoken || !Live(mb)) continue;
                mb.bStarted = true;
                Call(mb, "Start", null);
            }
            Guard(Physics.Step);
            foreach (MonoBehaviour mb in Behaviours()) if (mb.bStarted && Live(mb)) Call(mb, "Update", null);
            foreach (Coroutine co in listCoroutines.ToArray()) Advance(co);
            listCoroutines.RemoveAll(c => c.bDone);
            foreach (Component cmp in listComponents.ToArray())
                if (Live(cmp) && !cmp.gameObject.transform.root.gameObject.bAsset) Guard(cmp.OnTick);
            GUI.BeginFrame();
            foreach (MonoBehaviour mb in Behaviours()) if (mb.bStarted && Live(mb)) Call(mb, "OnGUI", null);
            EndFrame();
        }

        // Runs frames for the given seconds of frame time, or until the game quits.
        public static void Run(float seconds)
        {
            int nFrames = (int)Math.Round(seconds * 60f);
            for (int i = 0; i < nFrames && !HasQuit; i++) Step();
        }

        // Clears everything for a fresh start (tests): objects, time, input and quitting.
        public static void Reset()
        {
            foreach (GameObject gobj in GameObject.All) DestroyNow(gobj);
            GameObject.listAll.Clear();
            listComponents.Clear();
            listCoroutines.Clear();
            listDestroy.Clear();
            loadPending = null;
            HasQuit = false;
            Application.bQuitRequested = false;
            Application.bQuitCancelled = false;
            Time.timeScale = 1f;
            Time.time = 0f;
            Time.realtimeSinceStartup = 0f;
            Time.frameCount = 0;
            Input.Clear();
            Errors.Clear();
            SceneName = string.Empty;
        }

        static void EndFrame()
        {
            for (int i = 0; i < listDestroy.Count; i++)
            {
                if (listDestroy[i].fDue > Time.time) continue;
                Object obj = listDestroy[i].obj;
                listDestroy.RemoveAt(i--);
                DestroyNow(obj);
            }
            if (loadPending != null && loadPending.allowSceneActivation)
            {
                SceneLoad load = loadPending;
                loadPending = null;
                LoadScene(load.strName);
                load.bDone = true;
                load.fProgress = 1f;
            }
            if (Application.bQuitRequested)
            {
                Application.bQuitRequested = false;
                Application.bQuitCancelled = false;
                foreach (MonoBehaviour mb in Behaviours()) if (mb.bAwoken && !mb.bDestroyed) Call(mb, "OnApplicationQuit", null);
                if (!Application.bQuitCancelled) HasQuit = true;
            }
            Input.EndFrame();
            listComponents.RemoveAll(c => c.bDestroyed);
            GameObject.listAll.RemoveAll(g => g.bDestroyed);
            Time.frameCount++;
            Time.time += Time.deltaTime;
            Time.realtimeSinceStartup += Time.FRAME;
        }

        internal static AsyncOperation RequestLoad(string name)
        {
            loadPending = new SceneLoad { strName = name, fProgress = 0.9f, allowSceneActivation = true };
            return loadPending;
        }

        sealed class SceneLoad : AsyncOperation { internal string strName; }

        static IEnumerable<MonoBehaviour> Behaviours() { return listComponents.OfType<MonoBehaviour>().ToArray(); }

        static bool Live(Component cmp)
        {
            return !cmp.bDestroyed && (!(cmp is Behaviour b) || b.enabled) && cmp.gameObject.activeInHierarchy;
        }

        internal static void Register(Component cmp) { listComponents.Add(cmp); }

        internal static void MarkAsset(GameObject gobj)
        {
            gobj.bAsset = true;
            foreach (Transform child in gobj.transform) MarkAsset(child.gameObject);
        }

        // Awake (then OnEnable) for the object's behaviours and its active children, once each.
        internal static void Awaken(GameObject gobj)
        {
            if (gobj.bAsset || !gobj.activeInHierarchy) return;
            foreach (Component cmp in gobj.components.ToArray()) AwakenComponent(cmp);
            foreach (Transform child in gobj.transform) Awaken(child.gameObject);
        }

        internal static void AwakenComponent(Component cmp)
        {
            if (cmp is MonoBehaviour mb && !mb.bAwoken && !mb.bDestroyed)
            {
                mb.bAwoken = true;
                Call(mb, "Awake", null);
                if (mb.enabled && !mb.bDestroyed) Call(mb, "OnEnable", null);
            }
        }

        // OnDisable for the behaviours of an object that leaves the hierarchy's active part, and its active children.
        internal static void Deactivate(GameObject gobj)
        {
            foreach (Component cmp in gobj.components.ToArray())
            {
                // OnDisable is sent to every awoken behaviour, disabled ones included, unlike
                // Unity, which sends it only to enabled behaviours.
                if (cmp is MonoBehaviour mb && mb.bAwoken) Call(mb, "OnDisable", null);
                cmp.OnDeactivated();
            }
            foreach (Transform child in gobj.transform) if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            listDestroy.Add((obj, Time.time + t));
        }

        static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject gobj)
            {
                foreach (Transform child in gobj.transform) DestroyNow(child.gameObject);
                foreach (Component cmp in gobj.components.ToArray()) DestroyComponent(cmp);
                gobj.transform.trParent?.listChildren.Remove(gobj.transform);
                gobj.bDestroyed = true;
            }
            else if (obj is Component cmp)
            {
                // Destroying a Transform silently does nothing here, unlike Unity, which logs an
                // error saying the Transform cannot be destroyed.
                if (cmp is Transform) return;
                DestroyComponent(cmp);
                cmp.gameObject.components.Remove(cmp);
            }
            else obj.bDestroyed = true;
        }

        static void DestroyComponent(Component cmp)
        {
            if (cmp.bDestroyed) return;
            // Only OnDestroy is sent, unlike Unity, which first calls OnDisable on an enabled
            // behaviour of an active object and then OnDestroy.
            if (cmp is MonoBehaviour mb && mb.bAwoken) Call(mb, "OnDestroy", null);
            cmp.bDestroyed = true;
        }

        // Invokes a message method on a behaviour; an exception is logged and play goes on, as in Unity.
        internal static void Call(MonoBehaviour mb, string methodName, object value)
        {
            MethodInfo method = FindMethod(mb.GetType(), methodName);
            if (method == null) return;
            object[] args = method.GetParameters().Length == 1 ? new[] { value } : null;
            try { method.Invoke(mb, args); }
            catch (TargetInvocationException ex) { Report(ex.InnerException); }
        }

        static void Guard(Action action)
        {
            try { action(); }
            catch (Exception ex) { Report(ex); }
        }

        static void Report(Exception ex)
        {
            Errors.Add(ex);
            Console.WriteLine(ex.GetType().Name + ": " + ex.Message + Environment.NewLine + ex.StackTrace);
        }

        internal static MethodInfo FindMethod(Type type, string methodName)
        {
            if (dictMethods.TryGetValue((type, methodName), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length <= 1);
                if (found != null) break;
            }
            dictMethods[(type, methodName)] = found;
            return found;
        }

        // Runs a coroutine up to its next yield once what it waits for is over.
        internal static void Advance(Coroutine co)
        {
            if (co.bDone) return;
            // Only a destroyed owner ends a coroutine here, so a coroutine keeps advancing while
            // its object is inactive. Unity stops all coroutines of a game object when that object
            // is deactivated.
            if (co.owner == null) { co.bDone = true; return; }
            if (co.waitFor is WaitForSeconds && Time.time < co.fWaitUntil) return;
            if (co.waitFor is AsyncOperation op && !op.isDone) return;
            if (co.waitFor is Coroutine inner && !inner.bDone) return;
            co.waitFor = null;
            try
            {
                while (co.stack.Count > 0)
                {
                    IEnumerator it = co.stack.Peek();
                    if (!it.MoveNext()) { co.stack.Pop(); continue; }
                    co.waitFor = it.Current;
                    if (it.Current is IEnumerator nested) { co.stack.Push(nested); co.waitFor = null; continue; }
                    if (it.Current is WaitForSeconds wait) co.fWaitUntil = Time.time + wait.fSeconds;
                    return;
                }
            }
            catch (Exception ex) { Report(ex); }
            co.bDone = true;
        }

        // Instantiate: clones a game object tree (or a lone component's object), remapping references inside it.
        internal static Object Clone(Object original, Action<Transform> place)
        {
            GameObject gobjSource = original is Component c ? c.gameObject : original as GameObject;
            if (gobjSource == null) throw new ArgumentException("Instantiate needs a GameObject or Component");
            Dictionary<Object, Object> dictMap = new Dictionary<Object, Object>();
            List<(Component src, Component dst)> listPairs = new List<(Component, Component)>();
            List<GameObject> listOuter = listBuilt;
            listBuilt = new List<GameObject>();
            GameObject gobjCopy;
            try { gobjCopy = CloneTree(gobjSource, null, dictMap, listPairs); }
            finally { listBuilt = listOuter; }
            foreach (var pair in listPairs) CopyFields(pair.src, pair.dst, dictMap);
            gobjCopy.name = gobjSource.name + "(Clone)";
            gobjCopy.bKeep = false;
            place?.Invoke(gobjCopy.transform);
            foreach (var pair in listPairs) pair.dst.OnCloned();
            if (!Building) Awaken(gobjCopy);
            else listBuilt.Add(gobjCopy);
            return original is Component ? dictMap[original] : gobjCopy;
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> dictMap, List<(Component, Component)> listPairs)
        {
            GameObject dst = new GameObject(src.name) { tag = src.tag, bActiveSelf = src.bActiveSelf };
            if (src.transform is RectTransform) dst.AddComponent<RectTransform>();
            dst.transform.v3LocalPosition = src.transform.v3LocalPosition;
            dst.transform.qLocalRotation = src.transform.qLocalRotation;
            dst.transform.v3LocalScale = src.transform.v3LocalScale;
            if (parent != null) dst.transform.SetParent(parent, false);
            dictMap[src] = dst;
            dictMap[src.transform] = dst.transform;
            foreach (Component cmp in src.components.Skip(1))
            {
                Component copy = (Component)Activator.CreateInstance(cmp.GetType(), true);
                dst.Attach(copy);
                Register(copy);
                dictMap[cmp] = copy;
                listPairs.Add((cmp, copy));
            }
            foreach (Transform child in src.transform) CloneTree(child.gameObject, dst.transform, dictMap, listPairs);
            return dst;
        }

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> dictMap)
        {
            Assembly asmEngine = typeof(Component).Assembly;
            for (Type t = src.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
#pragma warning disable SYSLIB0050
                    if ((field.Attributes & FieldAttributes.NotSerialized) != 0) continue;
#pragma warning restore SYSLIB0050
                    if (t.Assembly != asmEngine && !field.IsPublic && field.GetCustomAttribute<SerializeField>() == null) continue;
                    field.SetValue(dst, CopyValue(field.GetValue(src), dictMap));
                }
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> dictMap)
        {
            if (value is Object obj) return dictMap.TryGetValue(obj, out Object mapped) ? mapped : obj;
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(copy.GetValue(i), dictMap), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(CopyValue(item, dictMap));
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
        public static AsyncOperation LoadSceneAsync(string sceneName) { return EngineHost.RequestLoad(sceneName); }
    }
}
