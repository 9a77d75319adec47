// Stand-in for Unity's physics and rendering as the game uses them: box colliders, raycasts, triggers,
// the character controller, shader property ids and materials. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool isTrigger;
    }

    // An axis-aligned box around the transform's position.
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);

        /// <summary>
        /// The box ignores the transform's rotation and scale, both of which Unity's BoxCollider
        /// follows.
        /// </summary>
        private Vector3 Min => transform.position + center - size / 2;
        private Vector3 Max => transform.position + center + size / 2;

        internal bool Contains(Vector3 p)
        {
            var (min, max) = (Min, Max);
            return p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z;
        }

        // Distance along a ray from outside the box to its surface, if it is hit.
        internal bool Intersect(Vector3 origin, Vector3 direction, out float distance)
        {
            float near = 0, far = float.MaxValue;
            float[] o = { origin.x, origin.y, origin.z }, d = { direction.x, direction.y, direction.z };
            float[] min = { Min.x, Min.y, Min.z }, max = { Max.x, Max.y, Max.z };
            distance = 0;
            for (var i = 0; i < 3; i++)
            {
                if (MathF.Abs(d[i]) < 1e-6f)
                {
                    if (o[i] < min[i] || o[i] > max[i]) return false;
                    continue;
                }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                near = MathF.Max(near, MathF.Min(t1, t2));
                far = MathF.Min(far, MathF.Max(t1, t2));
            }
            distance = near;
            return near <= far && !Contains(origin);
        }
    }

    /// <summary>
    /// Only point and distance are filled. Unity's hit also carries the collider, surface normal
    /// and more.
    /// </summary>
    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public static class Physics
    {
        internal static IEnumerable<BoxCollider> Boxes() =>
            Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<BoxCollider>()).ToArray();

        // The nearest hit on a solid box of the mask's layers.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            var found = false;
            direction = direction.normalized;
            foreach (var box in Boxes())
            {
                // Trigger boxes are always skipped, whereas Unity hits triggers by default unless
                // queriesHitTriggers or the query's trigger option says otherwise.
                if (box.isTrigger || (layerMask & (1 << box.gameObject.layer)) == 0) continue;
                if (!box.Intersect(origin, direction, out var distance) || distance > maxDistance || found && distance >= hitInfo.distance) continue;
                hitInfo = new RaycastHit { point = origin + direction * distance, distance = distance };
                found = true;
            }
            return found;
        }
    }

    public class CharacterController : Collider
    {
        private readonly HashSet<BoxCollider> _inside = new HashSet<BoxCollider>();

        // Moves without colliding; entering or leaving a trigger box sends OnTriggerEnter or OnTriggerExit to both objects.
        public void Move(Vector3 motion)
        {
            // This Move returns nothing, while Unity's returns CollisionFlags telling which sides
            // touched something.
            transform.position += motion;
            foreach (var box in Physics.Boxes().Where(b => b.isTrigger))
            {
                if (box.Contains(transform.position) ? _inside.Add(box) : _inside.Remove(box))
                {
                    var message = _inside.Contains(box) ? "OnTriggerEnter" : "OnTriggerExit";
                    foreach (var b in box.gameObject.components.OfType<MonoBehaviour>().ToArray()) Engine.Send(b, message, this);
                    foreach (var b in gameObject.components.OfType<MonoBehaviour>().ToArray()) Engine.Send(b, message, box);
                }
            }
        }
    }

    public static class Shader
    {
        private static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();

        public static int PropertyToID(string name)
        {
            if (!_ids.TryGetValue(name, out var id)) _ids[name] = id = _ids.Count + 1;
            return id;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<int, float> _floats = new Dictionary<int, float>();
        private readonly Dictionary<int, Color> _colors = new Dictionary<int, Color>();

        public Color color
        {
            get => GetColor(Shader.PropertyToID("_Color"));
            set => SetColor(Shader.PropertyToID("_Color"), value);
        }

        public float GetFloat(int nameID) => _floats.TryGetValue(nameID, out var value) ? value : 0f;
        public void SetFloat(int nameID, float value) => _floats[nameID] = value;
        public Color GetColor(int nameID) => _colors.TryGetValue(nameID, out var value) ? value : default;
        public void SetColor(int nameID, Color value) => _colors[nameID] = value;
    }
}
