// Stand-in for the Unity engine (UnityEngine): not Unity's code. Objects, components and the
// hierarchy, with only the members that the game and its host call.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public string name { get; set; }

        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => !a || !b ? !a && !b : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object b ? this == b : o is null && !this;
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        /// <summary>
        /// Only the name here; Unity's Object.ToString adds the type in parentheses after it.
        /// </summary>
        public override string ToString() => name;

        public static void Destroy(Object obj, float t = 0f) => Engine.Destroy(obj, t);
        public static void DontDestroyOnLoad(Object obj) => Engine.KeepOnLoad(obj);

        public static T Instantiate<T>(T original) where T : Object => Engine.Clone(original, null, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.Clone(original, parent, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Engine.Clone(original, null, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => Engine.Clone(original, parent, position, rotation);

        public static T FindObjectOfType<T>() where T : Object => Engine.Find<T>();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, inScene, kept;
        public int layer;
        public string tag = "Untagged";
        public Transform transform { get; }

        public GameObject(string name = "New Game Object") : this(name, true, typeof(Transform)) { }

        public GameObject(string name, params Type[] components)
            : this(name, true, Array.IndexOf(components, typeof(RectTransform)) >= 0 ? typeof(RectTransform) : typeof(Transform))
        {
            foreach (var type in components) if (type != typeof(RectTransform)) AddComponent(type);
        }

        internal GameObject(string name, bool inScene, Type transformType)
        {
            this.name = name;
            transform = (Transform)Engine.Attach(this, transformType);
            if (inScene) Engine.AddRoot(this);
        }

        /// <summary>Stand-in only: an asset outside every scene, as a prefab is (no life cycle).</summary>
        public static GameObject Prefab(string name) => new GameObject(name, false, typeof(Transform));

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        public GameObject gameObject => this;

        public void SetActive(bool value)
        {
            // Deactivating only clears the flag; Unity would also call OnDisable on the object's
            // enabled behaviours.
            active = value;
            if (value) Engine.AwakeTree(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            Component c = Engine.Attach(this, type);
            Engine.FillNulls(c, 0);
            Engine.AwakeIfLive(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.Find(c => type.IsInstanceOfType(c) && !c.destroyed);
        public T GetComponentInChildren<T>() { var all = GetComponentsInChildren<T>(); return all.Length > 0 ? all[0] : default; }
        public T GetComponentInParent<T>() => GetComponent<T>() is T t && t != null ? t : transform.parent is null ? default : transform.parent.gameObject.GetComponentInParent<T>();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            void Walk(GameObject go)
            {
                if (!includeInactive && !go.activeSelf) return;
                foreach (var c in go.components) if (c is T t && !c.destroyed) result.Add(t);
                foreach (Transform child in go.transform) Walk(child.gameObject);
            }
            Walk(this);
            return result.ToArray();
        }

        public void SendMessage(string methodName, object value = null) => Engine.Send(this, methodName, value);

        public static GameObject Find(string name)
        {
            GameObject found = null;
            Engine.ForEachLive(go => { if (found is null && go.name == name) found = go; });
            return found;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, started;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public string tag => go.tag;
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
        public void SendMessage(string methodName, object value = null) => go.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        public bool isActiveAndEnabled => enabled && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public void StopAllCoroutines() => Engine.StopCoroutines(this);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            Engine.FillNulls(so, 0);
            return so;
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => parentT; set => SetParent(value); }
        public Transform root => parentT is null ? this : parentT.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public Vector3 position
        {
            // World position is the parent's position plus localPosition, with no parent rotation
            // or scale applied, unlike Unity's full transform.
            get => parentT is null ? localPosition : parentT.position + localPosition;
            set => localPosition = parentT is null ? value : value - parentT.position;
        }

        public Quaternion rotation
        {
            // Rotations compose by adding Euler angles, which agrees with Unity only for turns
            // about one axis.
            get => parentT is null ? localRotation : Quaternion.Euler(parentT.rotation.eulerAngles + localRotation.eulerAngles);
            set => localRotation = parentT is null ? value : Quaternion.Euler(value.eulerAngles - parentT.rotation.eulerAngles);
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

        public void Translate(Vector3 translation) => position += translation;

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 world = position;
            if (parentT is null) Engine.RemoveRoot(go); else parentT.children.Remove(this);
            parentT = newParent;
            if (newParent is null) Engine.AddRoot(go); else newParent.children.Add(this);
            if (worldPositionStays) position = world;
            Engine.AwakeTree(go);
        }

        public Transform Find(string name)
        {
            // Matches direct children by exact name only; Unity's Transform.Find also accepts
            // paths such as "a/b".
            foreach (var child in children) if (child.go.name == name) return child;
            return null;
        }
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// Read straight from localPosition here, with none of the anchors or pivot that Unity
        /// measures it from.
        /// </summary>
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = value; }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float resumeAt;
        internal int steppedFrame;
        internal bool done;
    }
}
