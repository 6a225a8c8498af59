/*
 * Bakes a shore-intensity texture for the ocean shader and publishes it as global shader data.
 * BakeShoreTexture renders terrain from the water-level world camera with a depth replacement
 * shader into a padded float render texture. It then runs a contrast compute pass and blurs the
 * result with a separable Gaussian for the set number of iterations. Finally it saves the texture
 * as ShoreSDF.png through GlobalTextureSystem and releases the camera. SetGPUData pushes the
 * assigned texture and the padding as shader globals.
 */
using UnityEngine;

[RequireComponent(typeof(GlobalTextureSystem))]
public class OceanShoreSystem : GlobalTextureSystemComponent
{
    public Texture2D m_ShoreIntensityTex;
    public Shader m_DepthReplacementShader;
    public ComputeShader m_ContractComputeShader;
    public ComputeShader m_BlurComputeShader;
    /// <summary>
    /// The padding is added to every side of the baked texture and to the camera's half-height, so
    /// it counts in both pixels and world units.
    /// </summary>
    public int padding = 100;
    /// <summary>
    /// The blur kernel has 2·radius+1 taps, and its sigma is radius/1.5.
    /// </summary>
    public int radius = 2;
    public int iterations = 2;

    protected const int gpuMemoryBlockSizeBlur = 1024;
    protected const int maxRadius = 92;

    GlobalTextureSystem _system;
    /// <summary>
    /// The component is fetched once and cached; RequireComponent keeps a GlobalTextureSystem on
    /// the object.
    /// </summary>
    public GlobalTextureSystem GlobalSystem
    {
        get
        {
            if (_system == null)
            {
                _system = GetComponent<GlobalTextureSystem>();
            }
            return _system;
        }
    }

    public override void SetGPUData()
    {
        Shader.SetGlobalTexture("_LandfallShoreIntensityTex", m_ShoreIntensityTex);
        Shader.SetGlobalFloat("_LandfallShorePadding", padding);
    }

    public void BakeShoreTexture()
    {
        Camera cam = GlobalSystem.GetWorldCamera(GlobalTextureSystem.WorldClipPlane.WaterLevel);
        RenderTexture rTexture = new RenderTexture(GlobalSystem.WorldSizeX + (padding * 2), GlobalSystem.WorldSizeY + (padding * 2), 24);
        rTexture.format = RenderTextureFormat.ARGBFloat;
        // Random write access is required so that the compute kernels can write into the texture.
        rTexture.enableRandomWrite = true;
        rTexture.Create();
        cam.SetReplacementShader(m_DepthReplacementShader, "RenderType");
        cam.targetTexture = rTexture;
        cam.cullingMask = (int)GlobalSystem.TerrainMask;
        // The half-height matches the texture's half-height in pixels. For example, world height
        // 1024 with padding 100 gives size 612 and a 1224-pixel target, which is one pixel per
        // world unit.
        cam.orthographicSize = GlobalSystem.WorldSizeY / 2f + padding;
        cam.Render();

        ApplyContrast(rTexture);
        for (int i = 0; i < iterations; i++)
        {
            ApplyBlur(rTexture);
        }

        GlobalSystem.EncodeRTasPNG(rTexture, TextureFormat.RGBAFloat, "ShoreSDF.png");

        GlobalSystem.DisposeWorldCamera();
    }

    void ApplyContrast(RenderTexture RT)
    {
        int ContractKernel = m_ContractComputeShader.FindKernel("Contrast");
        m_ContractComputeShader.SetTexture(ContractKernel, "Result", RT);
        // Integer division sets the group count; a 1224-pixel width gives 153 groups.
        m_ContractComputeShader.Dispatch(ContractKernel, RT.width / 8, RT.height / 8, 1);
    }

    void ApplyBlur(RenderTexture RT)
    {
        int horzBlurKernel = m_BlurComputeShader.FindKernel("HorzBlurCs");
        int verBlurKernel = m_BlurComputeShader.FindKernel("VertBlurCs");
        m_BlurComputeShader.SetInt("blurRadius", radius);


        RenderTexture RTVertical = CreateTexture(RT);
        RenderTexture RTHorizontal = CreateTexture(RT);
        // Three separate targets hold the source copy, the horizontal result and the vertical
        // result, so no pass reads the texture it writes.
        RenderTexture RTSource = CreateTexture(RT);

        m_BlurComputeShader.SetTexture(horzBlurKernel, "source", RTSource);
        m_BlurComputeShader.SetTexture(horzBlurKernel, "horBlurOutput", RTHorizontal);
        m_BlurComputeShader.SetTexture(verBlurKernel, "horBlurOutput", RTHorizontal);
        m_BlurComputeShader.SetTexture(verBlurKernel, "verBlurOutput", RTVertical);

        ComputeBuffer buffer = CalculateWeights();
        m_BlurComputeShader.SetBuffer(horzBlurKernel, "gWeights", buffer);
        m_BlurComputeShader.SetBuffer(verBlurKernel, "gWeights", buffer);

        m_BlurComputeShader.SetInt("blurRadius", radius);

        // One group covers up to 1024 pixels along the blurred axis; a 1224-pixel width gives
        // ceil(1.195) = 2 groups.
        int textureSizeX = Mathf.CeilToInt((float)RT.width / (float)gpuMemoryBlockSizeBlur);
        int textureSizeY = Mathf.CeilToInt((float)RT.height / (float)gpuMemoryBlockSizeBlur);

        Graphics.Blit(RT, RTSource);

        // The horizontal pass runs one group row per texture row, and the vertical pass runs one
        // group column per texture column.
        m_BlurComputeShader.Dispatch(horzBlurKernel, textureSizeX, RT.height, 1);
        m_BlurComputeShader.Dispatch(verBlurKernel, RT.width, textureSizeY, 1);
        // The vertical result is copied back into RT so that the next iteration blurs the previous
        // result.
        Graphics.Blit(RTVertical, RT);

        // Every call allocates fresh textures and a weight buffer, so they are freed here each
        // time.
        RTVertical.Release();
        RTHorizontal.Release();
        RTSource.Release();
        buffer.Dispose();
    }

    ComputeBuffer CalculateWeights()
    {
        float sigma = radius / 1.5f;

        ComputeBuffer buffer = new ComputeBuffer(radius * 2 + 1, sizeof(float));
        float[] data = OneDimensinalKernel(radius, sigma);
        buffer.SetData(data);

        return buffer;
    }
    float[] OneDimensinalKernel(int radius, float sigma)
    {
        float[] kernal = new float[radius * 2 + 1];
        float total = 0;
        for (int x = 0; x <= radius; x++)
        {
            // Only relative values matter, because every weight is divided by the total
            // afterwards.
            double gx = 0.39894 * Mathf.Exp(-0.5f * x * x / (sigma * sigma)) / sigma;
            kernal[radius + x] = (float)gx;
            kernal[radius - x] = (float)gx;
            // The centre tap appears once and each other weight appears twice, so total equals the
            // sum of the array.
            if (x != 0)
            {
                total += (float)gx * 2.0f;
            }
            else
            {
                total += (float)gx;
            }
        }
        for (int i = 0; i < radius * 2 + 1; i++)
        {
            // After normalising, the weights sum to 1. For example, radius 2 and sigma 1.333 give
            // about 0.103, 0.239, 0.317, 0.239 and 0.103.
            kernal[i] /= total;
        }
        return kernal;
    }

    private RenderTexture CreateTexture(RenderTexture srcRT)
    {
        // Each target matches the bake texture's size and float format, and has random write
        // access for the kernels.
        var texture = new RenderTexture(srcRT.width, srcRT.height, 24)
        {
            format = RenderTextureFormat.ARGBFloat,
            enableRandomWrite = true
        };
        texture.wrapMode = TextureWrapMode.Clamp;
        texture.Create();
        return texture;
    }
}
