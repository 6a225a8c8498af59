// Stand-in for the Unity engine (UnityEngine): PhysicMaterial, the friction and bounce asset that a
// collider may carry. The stand-in's physics has no friction or bounce, so it holds nothing of its own.
namespace UnityEngine
{
    public class PhysicMaterial : Object
    {
    }
}
