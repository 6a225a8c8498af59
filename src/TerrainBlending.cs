/*
 * Runs in edit mode too. It pushes YOffset, the inverse of Falloff and blendAlpha into the
 * renderer's property block, but only when one of them differs from the last value pushed.
 * OnDisable pushes an alpha of 0.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TerrainBlending : MonoBehaviour
{
    public float YOffset;
    public float Falloff = 1;
    [Range(0, 1)]
    public float blendAlpha = 1;

    float lastSetFalloff = 1;
    Renderer _renderer;
    MaterialPropertyBlock _propBlock;
    float lastSetAlpha;
    float lastSetValue;

    void Setup()
    {
        _renderer = GetComponent<Renderer>();
        _propBlock = new MaterialPropertyBlock();
    }

    void Update()
    {
        if (_renderer == null || _propBlock == null)
            Setup();
        
        if(lastSetValue != YOffset || lastSetFalloff != Falloff || lastSetAlpha != blendAlpha)
        {
            // Reads the current block first so that other properties already set on it are kept.
            _renderer.GetPropertyBlock(_propBlock);
            _propBlock.SetFloat("_YOffset", YOffset);
            // The shader receives the reciprocal, so a Falloff of 4 is sent as 0.25.
            _propBlock.SetFloat("_Fallof", 1f/Falloff);
            _propBlock.SetFloat("_BlendAlpha", blendAlpha);
            _renderer.SetPropertyBlock(_propBlock);

            lastSetValue = YOffset;
            lastSetFalloff = Falloff;
            lastSetAlpha = blendAlpha;
        }
    }

    private void OnDisable()
    {
        if (_renderer == null || _propBlock == null)
            Setup();
        
        _renderer.GetPropertyBlock(_propBlock);
        _propBlock.SetFloat("_YOffset", Falloff);
        _propBlock.SetFloat("_Fallof", 1f / Falloff);
        _propBlock.SetFloat("_BlendAlpha", 0);
        _renderer.SetPropertyBlock(_propBlock);

        lastSetValue = Falloff;
        lastSetFalloff = Falloff;
        // Because alpha 0 is recorded here, a re-enabled component with a nonzero blendAlpha
        // pushes its values again on the next Update.
        lastSetAlpha = 0;
    }
}
