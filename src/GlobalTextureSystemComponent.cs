using UnityEngine;

/// <summary>
/// A part of the GlobalTextureSystem that owns baked textures and publishes them as global shader
/// data; the system asks every part to do so when it wakes.
/// </summary>
public abstract class GlobalTextureSystemComponent : MonoBehaviour
{
	public abstract void SetGPUData();
}
