// Stand-in for Unity's physics (Collider, BoxCollider, CharacterController, Physics, Ray, RaycastHit,
// Camera), written for this project: colliders are axis-aligned boxes around their object's position.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        internal virtual (Vector3 min, Vector3 max) Box => (transform.position, transform.position);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);
        /// <summary>
        /// The box follows only the object's position. Rotation and scale are ignored, whereas
        /// Unity's BoxCollider turns and scales with its transform.
        /// </summary>
        internal override (Vector3 min, Vector3 max) Box => (transform.position + center - size / 2, transform.position + center + size / 2);
    }

    public class CharacterController : Collider
    {
        public float radius = 0.5f;
        public float height = 2;
        public bool isGrounded { get; private set; }
        public Vector3 velocity { get; private set; }

        internal override (Vector3 min, Vector3 max) Box
        {
            get { var half = new Vector3(radius, height / 2, radius); return (transform.position - half, transform.position + half); }
        }

        // 動かして、下の（トリガーでない）コライダーの上で落下を止める
        public void Move(Vector3 motion)
        {
            // Unlike Unity's capsule-shaped controller, this box stops only on ground below it
            // when moving down or level. It passes through walls and ceilings, and no
            // CollisionFlags are returned.
            Vector3 from = transform.position, to = from + motion;
            var (min, max) = Box;
            float bottom = min.y, newBottom = bottom + motion.y, ground = float.NegativeInfinity;
            if (motion.y <= 0)
                foreach (var c in Physics.Colliders().Where(c => c.gameObject != gameObject && !c.isTrigger))
                {
                    var (cMin, cMax) = c.Box;
                    if (cMax.y <= bottom + 0.01f && cMax.y >= newBottom && cMax.y > ground
                        && cMin.x < max.x + motion.x && cMax.x > min.x + motion.x && cMin.z < max.z + motion.z && cMax.z > min.z + motion.z)
                        ground = cMax.y;
                }
            isGrounded = ground > float.NegativeInfinity;
            if (isGrounded) to.y += ground - newBottom;
            transform.position = to;
            velocity = Time.deltaTime > 0 ? (to - from) / Time.deltaTime : Vector3.zero;
        }
    }

    public struct Ray
    {
        public Vector3 origin;
        Vector3 dir;

        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; dir = direction.normalized; }

        public Vector3 direction { get => dir; set => dir = value.normalized; }
        public Vector3 GetPoint(float distance) => origin + dir * distance;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        internal static IEnumerable<Collider> Colliders() =>
            Engine.objects.ToArray().SelectMany(o => o.components).OfType<Collider>().Where(c => c.enabled && c);

        /// <summary>
        /// ~0 lets colliders on every layer be hit, while Unity's default mask leaves out the
        /// Ignore Raycast layer.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) =>
            Cast(ray.origin, ray.direction, maxDistance, ~0, out hitInfo);

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask) =>
            Cast(start, (end - start).normalized, (end - start).magnitude, layerMask, out _);

        // 最も近く入るコライダー。始点を含むものは数えない
        static bool Cast(Vector3 origin, Vector3 dir, float maxDistance, int layerMask, out RaycastHit hit)
        {
            hit = default;
            foreach (var c in Colliders().Where(c => (layerMask & 1 << c.gameObject.layer) != 0))
            {
                var (min, max) = c.Box;
                float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
                for (int a = 0; a < 3; a++)
                {
                    if (MathF.Abs(dir[a]) < 1e-8f)
                    {
                        if (origin[a] < min[a] || origin[a] > max[a]) exit = float.NegativeInfinity;
                        continue;
                    }
                    float t1 = (min[a] - origin[a]) / dir[a], t2 = (max[a] - origin[a]) / dir[a];
                    enter = MathF.Max(enter, MathF.Min(t1, t2));
                    exit = MathF.Min(exit, MathF.Max(t1, t2));
                }
                if (enter > exit || enter < 0 || enter > maxDistance || (hit.collider && enter >= hit.distance)) continue;
                hit = new RaycastHit { point = origin + dir * enter, distance = enter, collider = c };
            }
            return hit.collider;
        }

        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        // 重なっているトリガーの組に OnTriggerStay、離れた組に OnTriggerExit を送る
        internal static void Triggers()
        {
            // No OnTriggerEnter is ever sent, and neither object needs a Rigidbody; Unity differs
            // on both points.
            var all = Colliders().ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i], b = all[j];
                    var (aMin, aMax) = a.Box;
                    var (bMin, bMax) = b.Box;
                    if (a.gameObject == b.gameObject || !(a.isTrigger || b.isTrigger)) continue;
                    if (Enumerable.Range(0, 3).Any(k => aMin[k] >= bMax[k] || bMin[k] >= aMax[k])) continue;
                    now.Add((a, b));
                    a.gameObject.SendMessage("OnTriggerStay", b);
                    b.gameObject.SendMessage("OnTriggerStay", a);
                }
            foreach (var (a, b) in touching.Where(p => !now.Contains(p)))
            {
                if (a) a.gameObject.SendMessage("OnTriggerExit", b);
                if (b) b.gameObject.SendMessage("OnTriggerExit", a);
            }
            touching = now;
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        public static Camera main =>
            Engine.objects.Where(o => o.tag == "MainCamera").Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c && c.enabled);

        // カメラから画面の点を通るレイ（中心ならまっすぐ前）
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float t = MathF.Tan(fieldOfView * MathF.PI / 360);
            var local = new Vector3((pos.x / Screen.width * 2 - 1) * t * Screen.width / Screen.height, (pos.y / Screen.height * 2 - 1) * t, 1);
            return new Ray(transform.position, transform.rotation * local);
        }
    }
}
