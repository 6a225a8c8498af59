// Stand-in for Amplify Impostors (AmplifyImpostors): Vector2Ex, the 2D vector helper that the
// game's copy of the package's Triangulator calls.
using UnityEngine;

namespace AmplifyImpostors
{
    public static class Vector2Ex
    {
        // The z of the cross product of (a - origin) and (b - origin): positive when b lies
        // counter-clockwise of a, seen from origin.
        public static float Cross(this Vector2 origin, Vector2 a, Vector2 b)
        {
            return (a.x - origin.x) * (b.y - origin.y) - (a.y - origin.y) * (b.x - origin.x);
        }
    }
}
