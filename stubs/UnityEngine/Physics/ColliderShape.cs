// Stand-in for the Unity engine (UnityEngine): the world shape of a collider, used by the stand-in's
// physics queries and contacts. A shape is a core (a point, a segment or an oriented box) with a
// radius around it: a sphere is a point with a radius, a capsule a segment with a radius, a box a box
// with none. Sweeping a sphere is casting a ray against the shape grown by the sphere's radius.
using System;

namespace UnityEngine.StandIn
{
    internal enum ShapeCore
    {
        Point,
        Segment,
        Box
    }

    internal struct ColliderShape
    {
        private const float Tolerance = 1e-5f;
        private const int SearchSteps = 48;

        public ShapeCore Core;
        public Vector3 Center;
        public Vector3 PointA;
        public Vector3 PointB;
        public Quaternion Rotation;
        public Vector3 HalfExtents;
        public float Radius;

        public static ColliderShape Sphere(Vector3 center, float radius)
        {
            ColliderShape shape = new ColliderShape();
            shape.Core = ShapeCore.Point;
            shape.Center = center;
            shape.PointA = center;
            shape.PointB = center;
            shape.Rotation = Quaternion.identity;
            shape.Radius = Math.Abs(radius);
            return shape;
        }

        public static ColliderShape Capsule(Vector3 pointA, Vector3 pointB, float radius)
        {
            if ((pointB - pointA).sqrMagnitude < Tolerance * Tolerance)
            {
                return Sphere((pointA + pointB) * 0.5f, radius);
            }
            ColliderShape shape = new ColliderShape();
            shape.Core = ShapeCore.Segment;
            shape.Center = (pointA + pointB) * 0.5f;
            shape.PointA = pointA;
            shape.PointB = pointB;
            shape.Rotation = Quaternion.identity;
            shape.Radius = Math.Abs(radius);
            return shape;
        }

        public static ColliderShape Box(Vector3 center, Quaternion rotation, Vector3 halfExtents)
        {
            ColliderShape shape = new ColliderShape();
            shape.Core = ShapeCore.Box;
            shape.Center = center;
            shape.PointA = center;
            shape.PointB = center;
            shape.Rotation = rotation;
            shape.HalfExtents = new Vector3(Math.Abs(halfExtents.x), Math.Abs(halfExtents.y), Math.Abs(halfExtents.z));
            return shape;
        }

        public ColliderShape Inflated(float amount)
        {
            ColliderShape shape = this;
            shape.Radius += amount;
            return shape;
        }

        public Bounds Bounds
        {
            get
            {
                Vector3 margin = new Vector3(Radius, Radius, Radius);
                switch (Core)
                {
                    case ShapeCore.Segment:
                        Bounds bounds = new Bounds();
                        bounds.SetMinMax(Vector3.Min(PointA, PointB) - margin, Vector3.Max(PointA, PointB) + margin);
                        return bounds;
                    case ShapeCore.Box:
                        Vector3 x = Rotation * new Vector3(HalfExtents.x, 0f, 0f);
                        Vector3 y = Rotation * new Vector3(0f, HalfExtents.y, 0f);
                        Vector3 z = Rotation * new Vector3(0f, 0f, HalfExtents.z);
                        Vector3 extents = new Vector3(
                            Math.Abs(x.x) + Math.Abs(y.x) + Math.Abs(z.x),
                            Math.Abs(x.y) + Math.Abs(y.y) + Math.Abs(z.y),
                            Math.Abs(x.z) + Math.Abs(y.z) + Math.Abs(z.z));
                        return new Bounds(Center, (extents + margin) * 2f);
                    default:
                        return new Bounds(Center, margin * 2f);
                }
            }
        }

        private Vector3 ToLocal(Vector3 point)
        {
            return Quaternion.Inverse(Rotation) * (point - Center);
        }

        private Vector3 ToWorld(Vector3 local)
        {
            return Center + Rotation * local;
        }

        /// <summary>The point of the core (point, segment or solid box) nearest to a point.</summary>
        public Vector3 ClosestPointOnCore(Vector3 point)
        {
            switch (Core)
            {
                case ShapeCore.Segment:
                    return ClosestOnSegment(PointA, PointB, point);
                case ShapeCore.Box:
                    Vector3 local = ToLocal(point);
                    local = new Vector3(
                        Mathf.Clamp(local.x, -HalfExtents.x, HalfExtents.x),
                        Mathf.Clamp(local.y, -HalfExtents.y, HalfExtents.y),
                        Mathf.Clamp(local.z, -HalfExtents.z, HalfExtents.z));
                    return ToWorld(local);
                default:
                    return Center;
            }
        }

        /// <summary>The point of the solid shape nearest to a point; a point inside is its own answer.</summary>
        public Vector3 ClosestPoint(Vector3 point)
        {
            Vector3 core = ClosestPointOnCore(point);
            Vector3 offset = point - core;
            float distance = offset.magnitude;
            if (distance <= Radius)
            {
                return point;
            }
            return core + offset * (Radius / distance);
        }

        public float DistanceToCore(Vector3 point)
        {
            return (point - ClosestPointOnCore(point)).magnitude;
        }

        public bool Contains(Vector3 point)
        {
            return DistanceToCore(point) <= Radius + Tolerance;
        }

        /// <summary>
        /// Casts a ray (direction of unit length) against the shape. As in the engine, a ray that starts
        /// inside the shape does not hit it, and one that starts on its face (to the precision of the
        /// origin's coordinates) and points into it hits it at distance 0.
        /// </summary>
        public bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            if (Contains(origin))
            {
                float step = Math.Max(2f * Tolerance, origin.magnitude * 1e-6f);
                Vector3 before = origin - direction * step;
                float entry;
                return !Contains(before) && Raycast(before, direction, 2f * step, out entry, out normal);
            }
            float best = float.PositiveInfinity;
            Vector3 boxNormal = Vector3.zero;
            switch (Core)
            {
                case ShapeCore.Point:
                    best = RaySphere(origin, direction, Center, Radius);
                    break;
                case ShapeCore.Segment:
                    best = RayCapsule(origin, direction, PointA, PointB, Radius);
                    break;
                case ShapeCore.Box:
                    best = RayRoundedBox(origin, direction, out boxNormal);
                    break;
            }
            if (float.IsInfinity(best) || best > maxDistance)
            {
                return false;
            }
            distance = best;
            Vector3 hit = origin + direction * best;
            if (Core == ShapeCore.Box && Radius <= 0f)
            {
                normal = boxNormal;
            }
            else
            {
                normal = (hit - ClosestPointOnCore(hit)).normalized;
                if (normal == Vector3.zero)
                {
                    normal = boxNormal == Vector3.zero ? -direction : boxNormal;
                }
            }
            return true;
        }

        private float RayRoundedBox(Vector3 origin, Vector3 direction, out Vector3 normal)
        {
            Vector3 localOrigin = ToLocal(origin);
            Vector3 localDirection = Quaternion.Inverse(Rotation) * direction;
            Vector3 localNormal;
            float best = RaySlab(localOrigin, localDirection, HalfExtents, out localNormal);
            normal = Rotation * localNormal;
            if (Radius <= 0f)
            {
                return best;
            }
            best = float.PositiveInfinity;
            for (int axis = 0; axis < 3; axis++)
            {
                Vector3 grown = HalfExtents;
                grown[axis] += Radius;
                Vector3 slabNormal;
                float t = RaySlab(localOrigin, localDirection, grown, out slabNormal);
                if (t < best)
                {
                    best = t;
                    normal = Rotation * slabNormal;
                }
            }
            Vector3 h = HalfExtents;
            for (int axis = 0; axis < 3; axis++)
            {
                int u = (axis + 1) % 3;
                int v = (axis + 2) % 3;
                for (int su = -1; su <= 1; su += 2)
                {
                    for (int sv = -1; sv <= 1; sv += 2)
                    {
                        Vector3 a = Vector3.zero;
                        a[u] = su * h[u];
                        a[v] = sv * h[v];
                        Vector3 b = a;
                        a[axis] = -h[axis];
                        b[axis] = h[axis];
                        float t = RayCapsule(localOrigin, localDirection, a, b, Radius);
                        if (t < best)
                        {
                            best = t;
                        }
                    }
                }
            }
            return best;
        }

        private static float RaySlab(Vector3 origin, Vector3 direction, Vector3 half, out Vector3 normal)
        {
            normal = Vector3.zero;
            float enter = float.NegativeInfinity;
            float exit = float.PositiveInfinity;
            for (int axis = 0; axis < 3; axis++)
            {
                if (Math.Abs(direction[axis]) < 1e-12f)
                {
                    if (Math.Abs(origin[axis]) > half[axis])
                    {
                        return float.PositiveInfinity;
                    }
                    continue;
                }
                float t1 = (-half[axis] - origin[axis]) / direction[axis];
                float t2 = (half[axis] - origin[axis]) / direction[axis];
                if (t1 > t2)
                {
                    float swap = t1;
                    t1 = t2;
                    t2 = swap;
                }
                if (t1 > enter)
                {
                    enter = t1;
                    normal = Vector3.zero;
                    normal[axis] = direction[axis] > 0f ? -1f : 1f;
                }
                exit = Math.Min(exit, t2);
                if (enter > exit)
                {
                    return float.PositiveInfinity;
                }
            }
            return enter < 0f ? float.PositiveInfinity : enter;
        }

        private static float RaySphere(Vector3 origin, Vector3 direction, Vector3 center, float radius)
        {
            Vector3 offset = origin - center;
            float b = Vector3.Dot(offset, direction);
            float c = offset.sqrMagnitude - radius * radius;
            float discriminant = b * b - c;
            if (discriminant < 0f)
            {
                return float.PositiveInfinity;
            }
            float t = -b - (float)Math.Sqrt(discriminant);
            return t < 0f ? float.PositiveInfinity : t;
        }

        private static float RayCapsule(Vector3 origin, Vector3 direction, Vector3 pointA, Vector3 pointB, float radius)
        {
            float best = Math.Min(RaySphere(origin, direction, pointA, radius), RaySphere(origin, direction, pointB, radius));
            Vector3 axis = pointB - pointA;
            float length = axis.magnitude;
            if (length < Tolerance)
            {
                return best;
            }
            axis /= length;
            Vector3 offset = origin - pointA;
            Vector3 directionAcross = direction - axis * Vector3.Dot(direction, axis);
            Vector3 offsetAcross = offset - axis * Vector3.Dot(offset, axis);
            float a = directionAcross.sqrMagnitude;
            if (a < 1e-12f)
            {
                return best;
            }
            float b = Vector3.Dot(offsetAcross, directionAcross);
            float c = offsetAcross.sqrMagnitude - radius * radius;
            float discriminant = b * b - a * c;
            if (discriminant < 0f)
            {
                return best;
            }
            float t = (-b - (float)Math.Sqrt(discriminant)) / a;
            if (t < 0f)
            {
                return best;
            }
            float along = Vector3.Dot(offset + direction * t, axis);
            if (along >= 0f && along <= length && t < best)
            {
                best = t;
            }
            return best;
        }

        private static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 point)
        {
            Vector3 ab = b - a;
            float lengthSquared = ab.sqrMagnitude;
            if (lengthSquared < 1e-12f)
            {
                return a;
            }
            float t = Mathf.Clamp01(Vector3.Dot(point - a, ab) / lengthSquared);
            return a + ab * t;
        }

        /// <summary>A pair of nearest points, one on each core.</summary>
        public static void ClosestPoints(ColliderShape a, ColliderShape b, out Vector3 onA, out Vector3 onB)
        {
            if (a.Core == ShapeCore.Point)
            {
                onA = a.Center;
                onB = b.ClosestPointOnCore(onA);
                return;
            }
            if (b.Core == ShapeCore.Point)
            {
                onB = b.Center;
                onA = a.ClosestPointOnCore(onB);
                return;
            }
            if (a.Core == ShapeCore.Segment)
            {
                onA = NearestOnSegment(a.PointA, a.PointB, b);
                onB = b.ClosestPointOnCore(onA);
                return;
            }
            if (b.Core == ShapeCore.Segment)
            {
                onB = NearestOnSegment(b.PointA, b.PointB, a);
                onA = a.ClosestPointOnCore(onB);
                return;
            }
            onB = b.ClosestPointOnCore(a.Center);
            onA = a.ClosestPointOnCore(onB);
            for (int i = 0; i < 16; i++)
            {
                onB = b.ClosestPointOnCore(onA);
                onA = a.ClosestPointOnCore(onB);
            }
        }

        // The distance from a point moving along a segment to a convex core is convex in the
        // segment's parameter, so a golden-section search finds its least value.
        private static Vector3 NearestOnSegment(Vector3 start, Vector3 end, ColliderShape other)
        {
            const float ratio = 0.618034f;
            float low = 0f;
            float high = 1f;
            float x1 = high - ratio * (high - low);
            float x2 = low + ratio * (high - low);
            float f1 = other.DistanceToCore(Vector3.LerpUnclamped(start, end, x1));
            float f2 = other.DistanceToCore(Vector3.LerpUnclamped(start, end, x2));
            for (int i = 0; i < SearchSteps; i++)
            {
                if (f1 <= f2)
                {
                    high = x2;
                    x2 = x1;
                    f2 = f1;
                    x1 = high - ratio * (high - low);
                    f1 = other.DistanceToCore(Vector3.LerpUnclamped(start, end, x1));
                }
                else
                {
                    low = x1;
                    x1 = x2;
                    f1 = f2;
                    x2 = low + ratio * (high - low);
                    f2 = other.DistanceToCore(Vector3.LerpUnclamped(start, end, x2));
                }
            }
            float best = (low + high) * 0.5f;
            float bestDistance = other.DistanceToCore(Vector3.LerpUnclamped(start, end, best));
            foreach (float t in new[] { 0f, 1f })
            {
                float distance = other.DistanceToCore(Vector3.LerpUnclamped(start, end, t));
                if (distance < bestDistance)
                {
                    best = t;
                    bestDistance = distance;
                }
            }
            return Vector3.LerpUnclamped(start, end, best);
        }

        public static bool Overlaps(ColliderShape a, ColliderShape b)
        {
            if (!a.Bounds.Intersects(b.Bounds))
            {
                return false;
            }
            if (a.Core == ShapeCore.Box && b.Core == ShapeCore.Box)
            {
                Vector3 axis;
                return BoxOverlap(a, b, out axis) >= 0f;
            }
            Vector3 onA;
            Vector3 onB;
            ClosestPoints(a, b, out onA, out onB);
            return (onA - onB).magnitude <= a.Radius + b.Radius + Tolerance;
        }

        /// <summary>
        /// The direction and distance that move shape a out of shape b; false when they do not overlap.
        /// </summary>
        public static bool ComputePenetration(ColliderShape a, ColliderShape b, out Vector3 direction, out float distance)
        {
            direction = Vector3.zero;
            distance = 0f;
            if (!a.Bounds.Intersects(b.Bounds))
            {
                return false;
            }
            if (a.Core == ShapeCore.Box && b.Core == ShapeCore.Box)
            {
                Vector3 axis;
                float overlap = BoxOverlap(a, b, out axis);
                if (overlap <= 0f)
                {
                    return false;
                }
                direction = Vector3.Dot(a.Center - b.Center, axis) < 0f ? -axis : axis;
                distance = overlap;
                return true;
            }
            Vector3 onA;
            Vector3 onB;
            ClosestPoints(a, b, out onA, out onB);
            Vector3 between = onA - onB;
            float gap = between.magnitude;
            if (gap > Tolerance)
            {
                direction = between / gap;
                distance = a.Radius + b.Radius - gap;
            }
            else if (b.Core == ShapeCore.Box)
            {
                float depth;
                direction = b.FaceOut(onA, out depth);
                distance = a.Radius + b.Radius + depth;
            }
            else if (a.Core == ShapeCore.Box)
            {
                float depth;
                direction = -a.FaceOut(onB, out depth);
                distance = a.Radius + b.Radius + depth;
            }
            else
            {
                Vector3 centers = a.Center - b.Center;
                direction = centers.sqrMagnitude > Tolerance * Tolerance ? centers.normalized : Vector3.up;
                distance = a.Radius + b.Radius;
            }
            if (distance <= 0f)
            {
                direction = Vector3.zero;
                distance = 0f;
                return false;
            }
            return true;
        }

        // The outward normal of the box face nearest to a point inside the box, and the point's depth under it.
        private Vector3 FaceOut(Vector3 point, out float depth)
        {
            Vector3 local = ToLocal(point);
            int bestAxis = 0;
            depth = float.PositiveInfinity;
            for (int axis = 0; axis < 3; axis++)
            {
                float toFace = HalfExtents[axis] - Math.Abs(local[axis]);
                if (toFace < depth)
                {
                    depth = toFace;
                    bestAxis = axis;
                }
            }
            Vector3 normal = Vector3.zero;
            normal[bestAxis] = local[bestAxis] < 0f ? -1f : 1f;
            depth = Math.Max(depth, 0f);
            return Rotation * normal;
        }

        // Separating-axis test of two boxes: the least overlap over the axes and its axis (negative when apart).
        private static float BoxOverlap(ColliderShape a, ColliderShape b, out Vector3 bestAxis)
        {
            Vector3[] axesA = { a.Rotation * Vector3.right, a.Rotation * Vector3.up, a.Rotation * Vector3.forward };
            Vector3[] axesB = { b.Rotation * Vector3.right, b.Rotation * Vector3.up, b.Rotation * Vector3.forward };
            Vector3 halfA = a.HalfExtents + new Vector3(a.Radius, a.Radius, a.Radius);
            Vector3 halfB = b.HalfExtents + new Vector3(b.Radius, b.Radius, b.Radius);
            Vector3 between = b.Center - a.Center;
            float least = float.PositiveInfinity;
            bestAxis = Vector3.up;
            for (int i = 0; i < 15; i++)
            {
                Vector3 axis;
                if (i < 3)
                {
                    axis = axesA[i];
                }
                else if (i < 6)
                {
                    axis = axesB[i - 3];
                }
                else
                {
                    axis = Vector3.Cross(axesA[(i - 6) / 3], axesB[(i - 6) % 3]);
                    if (axis.sqrMagnitude < 1e-8f)
                    {
                        continue;
                    }
                    axis.Normalize();
                }
                float reachA = 0f;
                float reachB = 0f;
                for (int k = 0; k < 3; k++)
                {
                    reachA += Math.Abs(Vector3.Dot(axesA[k], axis)) * halfA[k];
                    reachB += Math.Abs(Vector3.Dot(axesB[k], axis)) * halfB[k];
                }
                float overlap = reachA + reachB - Math.Abs(Vector3.Dot(between, axis));
                if (overlap < least)
                {
                    least = overlap;
                    bestAxis = axis;
                }
            }
            return least;
        }
    }
}
