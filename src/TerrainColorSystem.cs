/*
 * Bakes top-down terrain colour images through the GlobalTextureSystem world camera and publishes
 * two textures as global shader textures. BakeTerrainColorTexture renders the terrain layers under
 * a lone temporary white light and saves the PNG. It then repeats the process for the LOD image
 * and calls SetGPUData. SetGPUData sends the two texture fields as they are assigned, and the
 * bakes do not set them.
 */
using UnityEngine;

[RequireComponent(typeof(GlobalTextureSystem))]
public class TerrainColorSystem : GlobalTextureSystemComponent
{
    public Texture2D m_TerrainColorTexture;
    public Texture2D m_TerrainLODColorTexture;

    GlobalTextureSystem _system;
    public GlobalTextureSystem GlobalSystem
    {
        get
        {
            // Looked up on first use and cached.
            if (_system == null)
                _system = GetComponent<GlobalTextureSystem>();
            return _system;
        }
    }

    public override void SetGPUData()
    {
        Shader.SetGlobalTexture("_LandfallTerrainColorTex", m_TerrainColorTexture);
        Shader.SetGlobalTexture("_TABGTerrainLodColorTex", m_TerrainLODColorTexture);
    }

    public void BakeTerrainColorTexture()
    {
        Camera cam = GlobalSystem.GetWorldCamera(GlobalTextureSystem.WorldClipPlane.TerrainBottom);

        // The texture is twice the world size on each axis, in floating-point colour, so a
        // WorldSizeX of 1024 gives 2048 pixels across.
        RenderTexture rt = new RenderTexture(GlobalSystem.WorldSizeX * 2, GlobalSystem.WorldSizeY * 2, 24, RenderTextureFormat.ARGBFloat);
        cam.targetTexture = rt;

        cam.cullingMask = GlobalSystem.TerrainMask;

        //Set all lights to be inactive
        Light[] lights = FindObjectsOfType<Light>();

        // Each light's enabled flag is saved by index so it can be restored after the render; the
        // temporary light is created after this search, so it stays on.
        bool[] lightsStates = new bool[lights.Length];

        for (int i = 0; i < lights.Length; i++)
        {
            lightsStates[i] = lights[i].enabled;
            lights[i].enabled = false;
        }

        Light renderingLight = new GameObject("terrainColorLight").AddComponent<Light>();
        renderingLight.type = LightType.Directional;
        renderingLight.color = Color.white;
        renderingLight.transform.rotation = Quaternion.LookRotation(Vector3.down);
        renderingLight.shadows = LightShadows.None;
        // A straight-down, shadowless white light lights the terrain evenly from above for the
        // colour capture.
        renderingLight.intensity = 0.39f;

        cam.Render();

        for (int i = 0; i < lights.Length; i++)
        {
            lights[i].enabled = lightsStates[i];
        }


        GlobalSystem.EncodeRTasPNG(rt, TextureFormat.RGBAFloat, "TerrainColor.png");
        // The world camera is disposed after encoding, so each bake requests its own.
        GlobalSystem.DisposeWorldCamera();
        DestroyImmediate(renderingLight.gameObject);

        BakeTerrainLodColor();
        SetGPUData();

    }

    void BakeTerrainLodColor()
    {
        Camera cam = GlobalSystem.GetWorldCamera(GlobalTextureSystem.WorldClipPlane.TerrainBottom);

        RenderTexture rt = new RenderTexture(GlobalSystem.WorldSizeX * 2, GlobalSystem.WorldSizeY * 2, 24, RenderTextureFormat.ARGBFloat);
        // No culling mask is set here, so this render uses whatever mask GetWorldCamera gives the
        // camera.
        cam.targetTexture = rt;

        //Set all lights to be inactive
        Light[] lights = FindObjectsOfType<Light>();

        bool[] lightsStates = new bool[lights.Length];

        for (int i = 0; i < lights.Length; i++)
        {
            lightsStates[i] = lights[i].enabled;
            lights[i].enabled = false;
        }

        Light renderingLight = new GameObject("terrainColorLight").AddComponent<Light>();
        renderingLight.type = LightType.Directional;
        renderingLight.color = Color.white;
        renderingLight.transform.rotation = Quaternion.LookRotation(Vector3.down);
        renderingLight.shadows = LightShadows.None;
        renderingLight.intensity = 0.39f;

        cam.Render();

        for (int i = 0; i < lights.Length; i++)
        {
            lights[i].enabled = lightsStates[i];
        }

        GlobalSystem.EncodeRTasPNG(rt, TextureFormat.RGBAFloat, "TerrainLODColor.png");
        GlobalSystem.DisposeWorldCamera();
        DestroyImmediate(renderingLight.gameObject);
    }
}
