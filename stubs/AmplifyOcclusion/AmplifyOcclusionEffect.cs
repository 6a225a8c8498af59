// Stand-in for Amplify Occlusion (global namespace, as in the package): AmplifyOcclusionEffect, the
// camera's ambient occlusion effect. Nothing is drawn; it holds its enabled state.
using UnityEngine;

public class AmplifyOcclusionEffect : MonoBehaviour
{
}
