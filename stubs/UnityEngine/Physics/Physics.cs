// Stand-in for the Unity engine (UnityEngine): Physics, the scene queries. Rays, sphere sweeps and
// overlaps are tested against the world shapes of the enabled colliders on active objects, honour the
// layer mask and the trigger setting, and give their hits nearest first. As in the engine, a cast does
// not hit a collider that holds its starting point, but a ray that starts on a collider's face and
// points into it hits it at distance 0.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal,
        Ignore,
        Collide
    }

    public static class Physics
    {
        internal const int IgnoreRaycastLayer = 1 << 2;
        internal const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        internal const int AllLayers = ~0;

        /// <summary>The project's layer collision settings: colliders on the two layers make no contact (queries still see them).</summary>
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            PhysicsWorld.IgnoreLayerCollision(layer1, layer2, ignore);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            List<RaycastHit> hits = Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction, false);
            hitInfo = hits.Count > 0 ? hits[0] : new RaycastHit();
            return hits.Count > 0;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask, queryTriggerInteraction, false).ToArray();
        }

        /// <summary>
        /// Sweeps a sphere along the ray. Colliders that the sphere already overlaps at the start come
        /// back with distance 0, a zero point and the normal against the sweep, as in the engine.
        /// </summary>
        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(ray.origin, ray.direction, radius, maxDistance, layerMask, queryTriggerInteraction, true).ToArray();
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Overlap(ColliderShape.Sphere(position, radius), layerMask, queryTriggerInteraction);
        }

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Overlap(ColliderShape.Box(center, orientation, halfExtents), layerMask, queryTriggerInteraction);
        }

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents)
        {
            return OverlapBox(center, halfExtents, Quaternion.identity);
        }

        public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Overlap(ColliderShape.Capsule(point0, point1, radius), layerMask, queryTriggerInteraction);
        }

        /// <summary>
        /// The direction and distance that separate colliderA from colliderB when each stands at the
        /// given pose; false (and zero) when they do not overlap.
        /// </summary>
        public static bool ComputePenetration(Collider colliderA, Vector3 positionA, Quaternion rotationA, Collider colliderB, Vector3 positionB, Quaternion rotationB, out Vector3 direction, out float distance)
        {
            direction = Vector3.zero;
            distance = 0f;
            if (colliderA == null || colliderB == null)
            {
                return false;
            }
            ColliderShape shapeA;
            ColliderShape shapeB;
            if (!colliderA.TryGetShape(positionA, rotationA, colliderA.transform.lossyScale, out shapeA)
                || !colliderB.TryGetShape(positionB, rotationB, colliderB.transform.lossyScale, out shapeB))
            {
                return false;
            }
            return ColliderShape.ComputePenetration(shapeA, shapeB, out direction, out distance);
        }

        private static bool Accepts(Collider collider, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            if (!collider.IsLive || (layerMask & (1 << collider.gameObject.layer)) == 0)
            {
                return false;
            }
            return !(collider.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore);
        }

        private static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction, bool reportStartOverlaps)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            if (direction.sqrMagnitude < 1e-12f || maxDistance < 0f || float.IsNaN(maxDistance))
            {
                return hits;
            }
            direction = direction.normalized;
            foreach (Collider collider in PhysicsWorld.Colliders())
            {
                ColliderShape shape;
                if (!Accepts(collider, layerMask, queryTriggerInteraction) || !collider.TryGetWorldShape(out shape))
                {
                    continue;
                }
                ColliderShape swept = shape.Inflated(radius);
                if (radius > 0f && swept.Contains(origin))
                {
                    if (reportStartOverlaps)
                    {
                        hits.Add(new RaycastHit(collider, Vector3.zero, -direction, 0f));
                    }
                    continue;
                }
                float distance;
                Vector3 normal;
                if (!swept.Raycast(origin, direction, maxDistance, out distance, out normal))
                {
                    continue;
                }
                Vector3 point = origin + direction * distance - normal * radius;
                hits.Add(new RaycastHit(collider, point, normal, distance));
            }
            return hits.OrderBy(h => h.distance).ToList();
        }

        private static Collider[] Overlap(ColliderShape query, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            List<KeyValuePair<Collider, float>> found = new List<KeyValuePair<Collider, float>>();
            foreach (Collider collider in PhysicsWorld.Colliders())
            {
                ColliderShape shape;
                if (!Accepts(collider, layerMask, queryTriggerInteraction) || !collider.TryGetWorldShape(out shape))
                {
                    continue;
                }
                if (ColliderShape.Overlaps(query, shape))
                {
                    found.Add(new KeyValuePair<Collider, float>(collider, (shape.ClosestPoint(query.Center) - query.Center).sqrMagnitude));
                }
            }
            return found.OrderBy(f => f.Value).Select(f => f.Key).ToArray();
        }
    }
}
