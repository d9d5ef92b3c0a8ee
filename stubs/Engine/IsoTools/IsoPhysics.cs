// Stand-in for Unity Iso Tools' physics (IsoTools.Physics): iso box colliders and raycasts against them in iso space.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace IsoTools.Physics
{
    public abstract class IsoCollider : MonoBehaviour
    {
        /// <summary>The collider's box in iso space, from the IsoObject it sits on (itself or a parent).</summary>
        internal abstract bool GetBox(out Vector3 min, out Vector3 max);
    }

    /// <summary>A box in iso units: size, and offset of its centre from the IsoObject's position.</summary>
    public class IsoBoxCollider : IsoCollider
    {
        [SerializeField] Vector3 _size;
        [SerializeField] Vector3 _offset;

        public Vector3 size { get { return _size; } set { _size = value; } }
        public Vector3 offset { get { return _offset; } set { _offset = value; } }

        /// <summary>A collider never given a size covers its IsoObject (as a new one in the editor would).</summary>
        internal override bool GetBox(out Vector3 min, out Vector3 max)
        {
            min = max = Vector3.zero;
            IsoObject isoObject = GetComponentInParent<IsoObject>();
            if (isoObject == null) return false;
            Vector3 size = _size, offset = _offset;
            if (size == Vector3.zero)
            {
                size = isoObject.size;
                offset = size * 0.5f;
            }
            Vector3 centre = isoObject.position + offset;
            min = centre - size * 0.5f;
            max = centre + size * 0.5f;
            return true;
        }
    }

    public struct IsoRaycastHit
    {
        public IsoCollider collider;
        internal float distance;
    }

    public static class IsoPhysics
    {
        /// <summary>The nearest enabled collider the ray passes through.</summary>
        public static bool Raycast(Ray ray, out IsoRaycastHit hit)
        {
            List<IsoRaycastHit> hits = Hits(ray);
            hit = hits.Count > 0 ? hits[0] : default(IsoRaycastHit);
            return hits.Count > 0;
        }

        /// <summary>The enabled colliders the ray passes through, nearest first, as many as fit.</summary>
        public static int RaycastNonAlloc(Ray ray, IsoRaycastHit[] results)
        {
            List<IsoRaycastHit> hits = Hits(ray);
            int n = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < n; i++) results[i] = hits[i];
            return n;
        }

        static List<IsoRaycastHit> Hits(Ray ray)
        {
            var hits = new List<IsoRaycastHit>();
            foreach (IsoCollider c in UnityEngine.Object.FindObjectsOfType<IsoCollider>())
            {
                Vector3 min, max;
                float distance;
                if (c == null || !c.isActiveAndEnabled || !c.GetBox(out min, out max)) continue;
                if (Intersect(ray, min, max, out distance))
                    hits.Add(new IsoRaycastHit { collider = c, distance = distance });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        /// <summary>Slab test of a ray against an axis-aligned box (edges count as inside).</summary>
        static bool Intersect(Ray ray, Vector3 min, Vector3 max, out float distance)
        {
            const double eps = 1e-4;
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z };
            float[] d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] lo = { min.x, min.y, min.z };
            float[] hi = { max.x, max.y, max.z };
            double near = double.NegativeInfinity, far = double.PositiveInfinity;
            distance = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9)
                {
                    if (o[i] < lo[i] - eps || o[i] > hi[i] + eps) return false;
                    continue;
                }
                double t1 = (lo[i] - eps - o[i]) / d[i], t2 = (hi[i] + eps - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            if (far < near || far < 0) return false;
            distance = (float)Math.Max(near, 0);
            return true;
        }
    }
}
