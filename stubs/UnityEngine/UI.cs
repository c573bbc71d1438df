// Stand-in for the Unity engine's UnityEngine.UI and UnityEngine.Events: not Unity's code.
// Persistent calls (what a scene binds to a button) survive Instantiate; runtime listeners don't.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] private List<PersistentCall> persistentCalls = new List<PersistentCall>();
        private readonly List<Delegate> listeners = new List<Delegate>();

        /// <summary>Stand-in only: binds a method of a scene object, as the inspector does.</summary>
        public void AddPersistentListener(Object target, string methodName) =>
            persistentCalls.Add(new PersistentCall { target = target, methodName = methodName });

        protected void Add(Delegate call) => listeners.Add(call);
        protected void Remove(Delegate call) => listeners.Remove(call);

        protected void Raise(params object[] args)
        {
            foreach (var call in persistentCalls.ToArray())
                if (call.target) Engine.Call(call.target, call.methodName);
            foreach (var call in listeners.ToArray()) call.DynamicInvoke(args);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() => Raise();
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) => Raise(arg0);
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }
}
