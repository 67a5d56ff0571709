// The engine's part (not engine API): the scene, the frame loop and the object lifecycle that the
// editor and player would run. The example and the tests drive everything through this class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal class PendingInvoke
        {
            public MonoBehaviour owner;
            public string method;
            public float due;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly HashSet<GameObject> persistent = new HashSet<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static GameObject mouseOver;

        /// <summary>Exceptions thrown by scripts; the engine logs them and goes on, as the editor does.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>An object tree outside the scene, as a prefab asset: no messages, not found.</summary>
        public static GameObject CreatePrefab(string name)
        {
            GameObject go = new GameObject(name);
            go.m_IsAsset = true;
            return go;
        }

        /// <summary>Destroys every object of the scene (not those kept by DontDestroyOnLoad) and names the new scene.</summary>
        public static void LoadScene(string sceneName)
        {
            // Runs at once, unlike Unity's SceneManager.LoadScene, which completes on the next
            // frame.
            foreach (GameObject go in objects.Where(g => g.transform.parent == null && !persistent.Contains(g)).ToList())
                DestroyNow(go);
            destroyQueue.Clear();
            mouseOver = null;
            Physics.Reset();
            Input.Reset();
            SceneManager.activeSceneName = sceneName;
        }

        public static void RunFrames(int count, float deltaTime)
        {
            for (int i = 0; i < count; i++) RunFrame(deltaTime);
        }

        public static void RunSeconds(float seconds, float deltaTime)
        {
            RunFrames(Math.Max(1, (int)Math.Round(seconds / deltaTime)), deltaTime);
        }

        public static void RunFrame(float deltaTime)
        {
            // Time moves only by the deltaTime passed in, one equal step a frame, not by
            // wall-clock time as in Unity.
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;

            foreach (MonoBehaviour mb in Behaviours())
            {
                if (!mb.m_Started && mb.m_Awake && mb.isActiveAndEnabled)
                {
                    mb.m_Started = true;
                    Send(mb, "Start");
                }
            }
            // Physics moves once a frame by the whole deltaTime and no FixedUpdate is sent; Unity
            // steps physics at a fixed timestep, zero or more times a frame, calling FixedUpdate
            // each time.
            Physics.Step(deltaTime);
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.m_Started && mb.isActiveAndEnabled) Send(mb, "Update");
            RunInvokes();
            RunCoroutines();
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.m_Started && mb.isActiveAndEnabled) Send(mb, "LateUpdate");
            MouseOver();
            Input.EndFrame();
            foreach (Object o in destroyQueue.ToList())
            {
                if (o is GameObject go) DestroyNow(go);
                else if (o is Component c) DestroyComponentNow(c);
            }
            destroyQueue.Clear();
        }

        private static List<MonoBehaviour> Behaviours()
        {
            return objects.Where(g => g.activeInHierarchy).SelectMany(g => g.m_Components.OfType<MonoBehaviour>()).ToList();
        }

        internal static IEnumerable<T> FindObjects<T>(bool includeInactive = false)
        {
            foreach (GameObject go in objects.ToList())
            {
                if (includeInactive ? go.m_Destroyed || go.transform.root.gameObject.m_IsAsset : !go.activeInHierarchy) continue;
                if (go is T g) yield return g;
                foreach (Component c in go.m_Components.ToList())
                    if (c is T t && !c.m_Destroyed) yield return t;
            }
        }

        internal static IEnumerable<GameObject> Tree(GameObject root)
        {
            yield return root;
            foreach (Transform child in root.transform.m_Children.ToList())
                foreach (GameObject go in Tree(child.gameObject))
                    yield return go;
        }

        internal static bool Send(MonoBehaviour target, string name, params object[] args)
        {
            if (target.m_Destroyed) return false;
            MethodInfo method = FindMethod(target.GetType(), name);
            if (method == null) return false;
            int count = method.GetParameters().Length;
            try
            {
                object result = method.Invoke(target, count == 0 ? null : args.Take(count).ToArray());
                // Any message that returns an IEnumerator is run as a coroutine, Update and
                // LateUpdate included; Unity allows this for Start but reports an error for an
                // Update coroutine.
                if (result is IEnumerator routine) StartCoroutine(target, routine);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
            }
            return true;
        }

        private static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
                if (found != null) break;
            }
            methods[(type, name)] = found;
            return found;
        }

        private static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogError(e.ToString());
        }

        internal static void Wake(Component c)
        {
            if (!(c is Behaviour b) || b.m_Awake) return;
            b.m_Awake = true;
            if (!(b is MonoBehaviour mb)) return;
            Send(mb, "Awake");
            if (mb.enabled && mb.gameObject.activeInHierarchy) Send(mb, "OnEnable");
        }

        internal static void ChangeActivation(GameObject go, Action change)
        {
            List<GameObject> tree = Tree(go).ToList();
            List<bool> before = tree.Select(g => g.activeInHierarchy).ToList();
            change();
            for (int i = 0; i < tree.Count; i++)
            {
                GameObject g = tree[i];
                bool now = g.activeInHierarchy;
                if (now == before[i]) continue;
                foreach (Component c in g.m_Components.ToList())
                {
                    if (!(c is Behaviour b)) continue;
                    if (now)
                    {
                        if (!b.m_Awake) Wake(b);
                        else if (b.enabled && b is MonoBehaviour mb) Send(mb, "OnEnable");
                    }
                    else if (b.m_Awake && b is MonoBehaviour mb)
                    {
                        if (b.enabled) Send(mb, "OnDisable");
                        mb.StopAllCoroutines();
                    }
                }
            }
        }

        internal static void ReplaceTransform(GameObject go, Transform replacement)
        {
            Transform old = go.m_Transform;
            replacement.m_GameObject = go;
            replacement.localPosition = old.localPosition;
            replacement.localRotation = old.localRotation;
            replacement.m_Parent = old.m_Parent;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = replacement;
            foreach (Transform child in old.m_Children)
            {
                child.m_Parent = replacement;
                replacement.m_Children.Add(child);
            }
            go.m_Components[go.m_Components.IndexOf(old)] = replacement;
            go.m_Transform = replacement;
        }

        internal static void Destroy(Object obj)
        {
            if (!Object.IsNull(obj) && !destroyQueue.Contains(obj)) destroyQueue.Add(obj);
        }

        private static void DestroyNow(GameObject go)
        {
            if (go.m_Destroyed) return;
            List<GameObject> tree = Tree(go).ToList();
            foreach (GameObject g in tree)
            {
                bool active = g.activeInHierarchy;
                foreach (MonoBehaviour mb in g.m_Components.OfType<MonoBehaviour>().ToList())
                {
                    if (mb.m_Awake && mb.enabled && active) Send(mb, "OnDisable");
                    if (mb.m_Awake) Send(mb, "OnDestroy");
                }
            }
            go.transform.m_Parent?.m_Children.Remove(go.transform);
            go.transform.m_Parent = null;
            foreach (GameObject g in tree)
            {
                g.m_Destroyed = true;
                g.m_Components.ForEach(c => c.m_Destroyed = true);
                objects.Remove(g);
                persistent.Remove(g);
            }
            coroutines.RemoveAll(c => c.owner.m_Destroyed);
            invokes.RemoveAll(i => i.owner.m_Destroyed);
        }

        private static void DestroyComponentNow(Component c)
        {
            // Destroying a Transform is silently ignored here; Unity logs an error and refuses.
            if (c.m_Destroyed || c is Transform) return;
            if (c is MonoBehaviour mb && mb.m_Awake)
            {
                if (mb.enabled && mb.gameObject.activeInHierarchy) Send(mb, "OnDisable");
                Send(mb, "OnDestroy");
            }
            c.m_Destroyed = true;
            c.gameObject.m_Components.Remove(c);
            coroutines.RemoveAll(co => co.owner == c);
            invokes.RemoveAll(i => i.owner == c);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        private static void Step(Coroutine c)
        {
            c.resumeAt = 0;
            c.waitFor = null;
            c.frame = Time.frameCount;
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Report(e);
                more = false;
            }
            if (!more)
            {
                c.done = true;
                coroutines.Remove(c);
                return;
            }
            object current = c.routine.Current;
            if (current is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
            else if (current is Coroutine other) c.waitFor = other;
            else if (current is IEnumerator nested) c.waitFor = StartCoroutine(c.owner, nested);
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.stopped || c.owner.m_Destroyed)
                {
                    coroutines.Remove(c);
                    continue;
                }
                if (c.frame == Time.frameCount || !c.owner.gameObject.activeInHierarchy) continue;
                if (c.waitFor != null && !c.waitFor.done && !c.waitFor.stopped) continue;
                if (Time.time < c.resumeAt - 1e-4f) continue;
                Step(c);
            }
        }

        private static void RunInvokes()
        {
            foreach (PendingInvoke i in invokes.Where(i => Time.time >= i.due - 1e-4f).ToList())
            {
                invokes.Remove(i);
                Send(i.owner, i.method);
            }
        }

        private static void MouseOver()
        {
            Camera cam = Camera.main;
            GameObject target = null;
            // The ray goes along the main camera's forward axis, not through the mouse position,
            // and OnMouseEnter is never sent, unlike Unity.
            if (cam != null && Physics.Raycast(cam.transform.position, cam.transform.forward, out RaycastHit hit, cam.farClipPlane))
                target = hit.collider.gameObject;
            if (mouseOver != target && mouseOver != null)
                mouseOver.GetComponents<MonoBehaviour>().ToList().ForEach(mb => Send(mb, "OnMouseExit"));
            mouseOver = target;
            if (target != null)
                target.GetComponents<MonoBehaviour>().ToList().ForEach(mb => Send(mb, "OnMouseOver"));
        }

        internal static Object Clone(Object original, (Vector3 position, Quaternion rotation)? pose)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, map);
            copy.m_IsAsset = true;
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
            copy.transform.localPosition = pose?.position ?? source.transform.position;
            copy.transform.localRotation = pose?.rotation ?? source.transform.rotation;
            ChangeActivation(copy, () => copy.m_IsAsset = false);
            return map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name) { layer = source.layer, tag = source.tag };
            copy.SetActiveSilently(source.activeSelf);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            foreach (Component c in source.m_Components)
            {
                if (c is Transform) continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.m_GameObject = copy;
                copy.m_Components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.m_Children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.m_Parent = copy.transform;
                copy.transform.m_Children.Add(childCopy.transform);
            }
            return copy;
        }

        private static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            if (source is Behaviour b) ((Behaviour)target).SetEnabledSilently(b.enabled);
            for (Type t = source.GetType(); t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f)) f.SetValue(target, CopyValue(f.GetValue(source), map));
            }
        }

        private static bool IsSerialized(FieldInfo f)
        {
            if (f.IsNotSerialized || f.IsInitOnly || f.IsLiteral || typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            if (f.DeclaringType.Namespace == "UnityEngine") return true;
            return (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializable(f.FieldType);
        }

        private static bool IsSerializable(Type t)
        {
            // Nested arrays and lists of lists count as serializable here and are copied, though
            // Unity's serializer skips such nested containers.
            if (t.IsArray) return IsSerializable(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(t.GetGenericArguments()[0]);
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || (t.IsClass && t.IsSerializable);
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                // A null field of a [Serializable] class type stays null in the copy, whereas
                // Unity's serializer fills such a field with a new instance.
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string _:
                case ValueType _:
                    return value;
                case Array array:
                    Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                    return copy;
                case IList list:
                    IList listCopy = (IList)Activator.CreateInstance(list.GetType());
                    foreach (object item in list) listCopy.Add(CopyValue(item, map));
                    return listCopy;
                default:
                    object instance = RuntimeHelpers.GetUninitializedObject(value.GetType());
                    CopyFields(value, instance, map);
                    return instance;
            }
        }
    }
}
