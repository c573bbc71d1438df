// Stand-in for the Unity engine (UnityEngine): not Unity's code. The player loop, life cycle,
// Destroy, Instantiate and the serializer's rules, as the game's scripts rely on them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>Stand-in only: the host's handle on the player loop.</summary>
    public static class Engine
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<(Object obj, float at)> doomed = new List<(Object, float)>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Component> bodies = new List<Component>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static bool loading;

        public static IReadOnlyList<GameObject> Roots => roots;

        /// <summary>Runs one frame: Start, physics, Update, coroutines, then Destroy and scene loads, whose Start runs before the frame ends.</summary>
        public static void Frame()
        {
            Time.frameCount++;
            Time.now += Time.deltaTime;
            Input.NextFrame();
            StartPending();
            // Physics steps once per frame with that frame's deltaTime, and FixedUpdate and
            // LateUpdate are never called; Unity steps physics on its fixed timestep and calls
            // both.
            Physics2D.Step();
            foreach (var c in StartPending())
                if (c is MonoBehaviour b && b.started && b.enabled && IsLive(b)) Call(b, "Update");
            foreach (var co in coroutines.ToArray())
                if (!co.done && co.steppedFrame < Time.frameCount && Time.time >= co.resumeAt) Step(co);
            coroutines.RemoveAll(co => co.done);
            foreach (var d in doomed.Where(d => d.at <= Time.time).ToList()) { doomed.Remove(d); DestroyNow(d.obj); }
            if (SceneManagement.SceneManager.LoadPending()) StartPending();
        }

        /// <summary>Start for what has not started, as Unity does before physics and again before Update.</summary>
        static List<Component> StartPending()
        {
            var live = new List<Component>();
            ForEachLive(go => live.AddRange(go.components));
            foreach (var c in live)
                if (c is MonoBehaviour b && !b.started && b.enabled && IsLive(b)) { b.started = true; Call(b, "Start"); }
            return live;
        }

        public static void Run(float seconds)
        {
            for (int i = 0, n = (int)Math.Round(seconds / Time.deltaTime); i < n; i++) Frame();
        }

        /// <summary>Destroys every object and forgets time, assets and input, for a fresh start.</summary>
        public static void Reset()
        {
            foreach (var go in roots.ToArray()) DestroyNow(go);
            doomed.Clear(); coroutines.Clear(); bodies.Clear();
            Time.now = 0; Time.frameCount = 0;
            Resources.cache.Clear();
            Physics2D.touching.Clear();
            SceneManagement.SceneManager.pending = null;
        }

        internal static void AddRoot(GameObject go) { go.inScene = true; roots.Add(go); }
        internal static void RemoveRoot(GameObject go) => roots.Remove(go);
        internal static void KeepOnLoad(Object obj) => ((obj as Component)?.gameObject ?? (GameObject)obj).transform.root.gameObject.kept = true;

        internal static void UnloadScene()
        {
            foreach (var go in roots.Where(r => !r.kept).ToArray()) DestroyNow(go);
        }

        internal static bool IsLive(Component c)
        {
            var root = c.go.transform.root.gameObject;
            return !c.destroyed && root.inScene && c.go.activeInHierarchy;
        }

        internal static void ForEachLive(Action<GameObject> action)
        {
            void Walk(GameObject go)
            {
                if (!go.activeSelf || go.destroyed) return;
                action(go);
                foreach (Transform child in go.transform) Walk(child.gameObject);
            }
            foreach (var go in roots.ToArray()) Walk(go);
        }

        internal static T Find<T>() where T : Object
        {
            T found = null;
            ForEachLive(go => found ??= go.components.OfType<T>().FirstOrDefault());
            return found;
        }

        internal static Component Attach(GameObject go, Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = go;
            c.name = go.name;
            go.components.Add(c);
            if (c is Collider2D || c is Rigidbody2D) bodies.Add(c);
            return c;
        }

        internal static void AwakeIfLive(Component c)
        {
            if (loading || c.awoken || !IsLive(c)) return;
            c.awoken = true;
            Call(c, "Awake");
        }

        internal static void AwakeTree(GameObject go)
        {
            foreach (var c in go.components.ToArray()) AwakeIfLive(c);
            foreach (Transform child in go.transform) AwakeTree(child.gameObject);
        }

        /// <summary>Calls a message method (Awake, Start, Update...) as Unity does, logging what it throws.</summary>
        internal static void Call(object target, string method, params object[] args)
        {
            var m = FindMethod(target.GetType(), method);
            if (m == null) return;
            try { m.Invoke(target, m.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(All).FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            return methods[(type, name)] = m;
        }

        internal static void Send(GameObject go, string method, object value)
        {
            bool received = false;
            foreach (var c in go.components.ToArray())
            {
                var m = FindMethod(c.GetType(), method);
                if (m == null) continue;
                received = true;
                var ps = m.GetParameters();
                object arg = ps.Length == 1 && value != null && !ps[0].ParameterType.IsInstanceOfType(value)
                    ? Convert.ChangeType(value, ps[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture) : value;
                Call(c, method, arg);
            }
            if (!received) Debug.LogError($"SendMessage {method} has no receiver!");
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in coroutines) if (co.owner == (object)owner) co.done = true;
        }

        static void Step(Coroutine co)
        {
            if (!co.owner || !co.owner.gameObject.activeInHierarchy) { co.done = true; return; }
            co.steppedFrame = Time.frameCount;
            try
            {
                if (!co.routine.MoveNext()) { co.done = true; return; }
            }
            catch (Exception e) { co.done = true; Debug.LogException(e); return; }
            // Only WaitForSeconds delays here. Any other yielded value, whether a nested
            // IEnumerator, a Coroutine or WaitForEndOfFrame, resumes the routine on the next
            // frame, while Unity waits for a nested routine to finish.
            co.resumeAt = co.routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0f;
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj) doomed.Add((obj, Time.time + t));
        }

        static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform) DestroyNow(child.gameObject);
                go.destroyed = true;
                foreach (var c in go.components.ToArray()) if (c is Transform) c.destroyed = true; else DestroyNow(c);
                if (go.transform.parentT is null) roots.Remove(go); else go.transform.parentT.children.Remove(go.transform);
            }
            else if (obj is Component c)
            {
                if (c is Transform && !c.go.destroyed) { DestroyNow(c.go); return; }
                // OnEnable and OnDisable are never called here, on Destroy or on deactivation;
                // Unity calls OnDisable before OnDestroy and calls both as a behaviour turns off
                // and on.
                if (c.awoken) Call(c, "OnDestroy");
                c.destroyed = true;
                c.go.components.Remove(c);
                bodies.Remove(c);
            }
            else obj.destroyed = true;
        }

        // ---- Instantiate and the serializer ----

        internal static T Clone<T>(T original, Transform parent, Vector3? position, Quaternion? rotation) where T : Object
        {
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                CopyFields(so, copy, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
                copy.name = so.name + "(Clone)";
                return (T)(Object)copy;
            }
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var root = CopyTree(source, map);
            root.name = source.name + "(Clone)";
            foreach (var pair in map.ToArray())
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, map);
            foreach (var c in root.GetComponentsInChildren<Component>(true)) FillNulls(c, 0);
            if (parent is null) AddRoot(root); else { root.transform.parentT = parent; parent.children.Add(root.transform); }
            if (position.HasValue) root.transform.position = position.Value;
            if (rotation.HasValue) root.transform.rotation = rotation.Value;
            AwakeTree(root);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name, false, source.transform.GetType()) { layer = source.layer, tag = source.tag, active = source.active };
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (var c in source.components)
                if (!(c is Transform)) map[c] = Attach(copy, c.GetType());
            foreach (var child in source.transform.children)
            {
                var childCopy = CopyTree(child.go, map);
                childCopy.transform.parentT = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (var f in SerializedFields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _: return value;
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) array.SetValue(CopyValue(a.GetValue(i), map), i);
                    return array;
                case IList list:
                    var copy = (IList)Activator.CreateInstance(list.GetType());
                    foreach (var item in list) copy.Add(CopyValue(item, map));
                    return copy;
            }
            var type = value.GetType();
            if (type.IsValueType || !IsSerializableClass(type)) return value;
            var clone = New(type);
            CopyFields(value, clone, map);
            return clone;
        }

        static bool IsSerializableClass(Type t) => t.IsDefined(typeof(SerializableAttribute), false) && !t.IsPrimitive && !t.IsEnum
            && !typeof(Delegate).IsAssignableFrom(t) && t != typeof(string);

        internal static object New(Type t) => t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
            ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            // A field that is not public counts only with [SerializeField] and a name without '<',
            // so auto-property backing fields marked [field: SerializeField] are skipped, though
            // Unity serializes them.
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(All))
                    if (!f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized
                        && (f.IsPublic || f.IsDefined(typeof(SerializeField)) && !f.Name.Contains('<'))
                        && IsSerializableType(f.FieldType))
                        yield return f;
        }

        static bool IsSerializableType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsSerializableClass(t);
        }

        /// <summary>As Unity's serializer gives: no null list, array, string or [Serializable] object in a serialized field.</summary>
        internal static void FillNulls(object target, int depth)
        {
            // Filling reaches eight levels of nesting here, depths 0 to 7, while Unity's
            // serializer goes ten levels deep.
            if (depth > 7) return;
            foreach (var f in SerializedFields(target.GetType()))
            {
                var t = f.FieldType;
                var value = f.GetValue(target);
                if (value == null)
                {
                    if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
                    else if (t == typeof(string)) value = "";
                    else if (!typeof(Object).IsAssignableFrom(t) && !t.IsValueType) value = New(t);
                    f.SetValue(target, value);
                }
                if (value != null && !t.IsValueType && IsSerializableClass(t)) FillNulls(value, depth + 1);
                if (value is IEnumerable items && !(value is string))
                    foreach (var item in items) if (item != null && IsSerializableClass(item.GetType())) FillNulls(item, depth + 1);
            }
        }
    }
}
