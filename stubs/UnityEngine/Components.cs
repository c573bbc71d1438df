// Stand-in for the Unity engine (UnityEngine): not Unity's code. The built-in components that the
// game uses, 2D physics (circle and box shapes, triggers, velocity) and the editor attributes.
// Nothing is drawn and no sound is made: a sound played is written to the log.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object { }
    public class AudioClip : Object { }
    public class RuntimeAnimatorController : Object { }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public void Play() => PlayOneShot(clip);
        public void PlayOneShot(AudioClip clip) => Debug.Log("[sound] " + (clip ? clip.name : "(none)"));
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
        /// <summary>
        /// Does nothing in this stub, so no trigger is ever set; Unity sets the trigger parameter
        /// until a transition consumes it.
        /// </summary>
        public void SetTrigger(string name) { }
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
    }

    public class Canvas : Behaviour { }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }

    public class ParticleSystem : Component
    {
        public Color startColor = Color.white;
        public float startSize = 1f, startLifetime = 5f, rateOverTime = 10f;
        public int maxParticles = 1000;
        public Burst[] bursts;
        public bool isPlaying;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public void Play() => isPlaying = true;

        public struct MinMaxGradient
        {
            public Color color;
            public static implicit operator MinMaxGradient(Color c) => new MinMaxGradient { color = c };
        }

        public struct MinMaxCurve
        {
            public float constant;
            public static implicit operator MinMaxCurve(float f) => new MinMaxCurve { constant = f };
        }

        [Serializable]
        public struct Burst
        {
            public float time;
            public short count;
            public Burst(float time, short count) { this.time = time; this.count = count; }
        }

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxGradient startColor { get => ps.startColor; set => ps.startColor = value.color; }
            public MinMaxCurve startSize { get => ps.startSize; set => ps.startSize = value.constant; }
            public MinMaxCurve startLifetime { get => ps.startLifetime; set => ps.startLifetime = value.constant; }
            public int maxParticles { get => ps.maxParticles; set => ps.maxParticles = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxCurve rateOverTime { get => ps.rateOverTime; set => ps.rateOverTime = value.constant; }
            public void SetBursts(Burst[] bursts) => ps.bursts = bursts;
        }
    }

    // ---- 2D physics ----

    public enum RigidbodyConstraints2D { None = 0, FreezeRotation = 4 }

    /// <summary>
    /// Bodies here are only moved by their velocity: gravityScale and constraints are never read
    /// and nothing collides, while Unity applies gravity scaled by gravityScale and resolves
    /// contacts.
    /// </summary>
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1f;
        public RigidbodyConstraints2D constraints;
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        /// <summary>
        /// Offset, size and radius are not scaled or rotated by the transform in this stub, unlike
        /// Unity's colliders.
        /// </summary>
        internal Vector2 Center => (Vector2)transform.position + offset;
        /// <summary>The point of this shape nearest to p.</summary>
        internal abstract Vector2 Closest(Vector2 p);
        internal bool Overlaps(Vector2 center, float radius) => Vector2.Distance(Closest(center), center) <= radius;
        internal bool Overlaps(Collider2D other) => other is CircleCollider2D c ? Overlaps(c.Center, c.radius)
            : this is CircleCollider2D self ? other.Overlaps(self.Center, self.radius)
            : Overlaps(other.Closest(Center), 0) || other.Overlaps(Closest(other.Center), 0);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override Vector2 Closest(Vector2 p)
        {
            var d = p - Center;
            return d.magnitude <= radius ? p : Center + d.normalized * radius;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        internal override Vector2 Closest(Vector2 p) => new Vector2(
            Mathf.Clamp(p.x, Center.x - size.x / 2, Center.x + size.x / 2),
            Mathf.Clamp(p.y, Center.y - size.y / 2, Center.y + size.y / 2));
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Transform transform => collider.transform;
    }

    [Serializable]
    public struct LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        /// <summary>Stand-in only: names a user layer, as the project's tag manager does.</summary>
        public static void Define(int layer, string name) => names[layer] = name;
        public static int NameToLayer(string name) => name == "" ? -1 : Array.IndexOf(names, name);
        public static int GetMask(params string[] layerNames) => layerNames.Select(NameToLayer).Where(l => l >= 0).Sum(l => 1 << l);
    }

    public static class Physics2D
    {
        internal static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        static IEnumerable<Collider2D> Colliders(int layerMask) => Engine.bodies.OfType<Collider2D>()
            .Where(c => c.enabled && Engine.IsLive(c) && (layerMask & (1 << c.gameObject.layer)) != 0);

        /// <summary>Only the zero direction is cast: the colliders under the point.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction) =>
            Colliders(-1).Where(c => c.Overlaps(origin, 0)).Select(c => new RaycastHit2D { collider = c }).ToArray();

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = -1) =>
            Colliders(layerMask).Where(c => c.Overlaps(point, radius)).ToArray();

        /// <summary>Moves bodies by their velocity, then sends trigger enter/exit for pairs that began or stopped touching.</summary>
        internal static void Step()
        {
            foreach (var rb in Engine.bodies.OfType<Rigidbody2D>().ToList())
                if (Engine.IsLive(rb)) rb.transform.position += (Vector3)(rb.velocity * Time.deltaTime);
            var all = Colliders(-1).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            // Any two colliders on different objects can pair here with no Rigidbody2D, and no
            // OnTriggerStay2D is sent; Unity sends trigger messages only when at least one of the
            // two has a Rigidbody2D.
            foreach (var trigger in all.Where(c => c.isTrigger))
                foreach (var other in all)
                    if (other.gameObject != trigger.gameObject && trigger.Overlaps(other)) now.Add((trigger, other));
            foreach (var pair in now.Except(touching).ToList()) Tell(pair, "OnTriggerEnter2D");
            foreach (var pair in touching.Except(now).ToList())
                if (pair.Item1 && pair.Item2) Tell(pair, "OnTriggerExit2D");
            touching.Clear();
            touching.UnionWith(now);
        }

        static void Tell((Collider2D trigger, Collider2D other) pair, string message)
        {
            foreach (var c in pair.trigger.gameObject.components.ToArray()) Engine.Call(c, message, pair.other);
            if (!pair.other.isTrigger)
                foreach (var c in pair.other.gameObject.components.ToArray()) Engine.Call(c, message, pair.trigger);
        }
    }

    // ---- editor attributes and gizmos (the editor never runs here) ----

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
