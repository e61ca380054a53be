// Part of the stand-in for Unity's engine: its 2D physics, as far as triggers go. Each frame, before the Updates,
// every pair of enabled trigger BoxCollider2D on active objects, one of which has a Rigidbody2D, whose boxes overlap
// (the object's position plus the collider's offset, sized by its size, both scaled as the object is) sends
// OnTriggerEnter2D to the behaviours of both objects when the overlap begins and OnTriggerExit2D when it ends.
// No bodies move and nothing collides: what the app's code does with a trigger is its own.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Physics2DTriggers
    {
        static readonly HashSet<(BoxCollider2D, BoxCollider2D)> touching = new HashSet<(BoxCollider2D, BoxCollider2D)>();

        static Rect Box(BoxCollider2D c)
        {
            var scale = c.transform.lossyScale;
            var center = (Vector2)c.transform.position + new Vector2(c.offset.x * scale.x, c.offset.y * scale.y);
            var size = new Vector2(Mathf.Abs(c.size.x * scale.x), Mathf.Abs(c.size.y * scale.y));
            return new Rect(center - size / 2, size);
        }

        static int Order(Object o) => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o);

        static bool Overlap(Rect a, Rect b) => a.xMin < b.xMax && b.xMin < a.xMax && a.yMin < b.yMax && b.yMin < a.yMax;

        static bool Live(BoxCollider2D c) => c != null && c.enabled && c.isTrigger && c.gameObject.activeInHierarchy;

        static void Send(Collider2D to, Collider2D other, string message)
        {
            if (to == null || to.gameObject == null) return;
            foreach (var mb in to.gameObject.GetComponents<MonoBehaviour>())
                mb.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(Collider2D) }, null)
                    ?.Invoke(mb, new object[] { other });
        }

        /// <summary>Finds the pairs that began or ended touching since the last frame and tells both sides.</summary>
        public static void Step()
        {
            var colliders = Object.FindObjectsOfType<BoxCollider2D>().Where(Live).ToList();
            var now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    var a = colliders[i]; var b = colliders[j];
                    if (a.gameObject == b.gameObject) continue;
                    if (a.GetComponent<Rigidbody2D>() == null && b.GetComponent<Rigidbody2D>() == null) continue;
                    // A pair is kept in one order, whatever order the colliders are found in.
                    if (Overlap(Box(a), Box(b))) now.Add(Order(a) < Order(b) ? (a, b) : (b, a));
                }
            foreach (var (a, b) in touching.Where(p => !now.Contains(p)).ToList())
            {
                Send(a, b, "OnTriggerExit2D");
                Send(b, a, "OnTriggerExit2D");
            }
            foreach (var (a, b) in now.Where(p => !touching.Contains(p)).ToList())
            {
                Send(a, b, "OnTriggerEnter2D");
                Send(b, a, "OnTriggerEnter2D");
            }
            touching.Clear();
            touching.UnionWith(now);
        }

        public static void Reset() => touching.Clear();
    }
}
