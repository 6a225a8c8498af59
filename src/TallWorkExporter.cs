/*
 * Export turns this object about Y in equal steps. At each step it renders the child camera twice:
 * once to a 128 pixel colour PNG and once to a 64 pixel depth PNG. The images are numbered by step
 * and written under the project's data folder. Awake deactivates the object.
 */
using System.IO;
using UnityEngine;

public class TallWorkExporter : MonoBehaviour
{
    public int sides = 16;
    public Shader m_DepthReplacementShader;
    Camera cam;

    void Awake()
    {
        gameObject.SetActive(false);
    }

    public void Export()
    {
        cam = GetComponentInChildren<Camera>();

        float angPerSide = 1f / sides;
        // With 16 sides each step is 22.5 degrees, so image i shows the object turned i * 22.5
        // degrees.
        angPerSide *= 360;
        for (int i = 0; i < sides; i++)
        {
            transform.localRotation = Quaternion.Euler(0, angPerSide * i, 0);
            TakePicture(i);
            TakeDepthPicture(i);
        }
    }

    void TakePicture(int i)
    {
        RenderTexture rt = new RenderTexture(128, 128, 24);
        rt.format = RenderTextureFormat.ARGB32;
        rt.Create();
        cam.targetTexture = rt;
        cam.Render();

        RenderTexture currentActiveRT = RenderTexture.active;
        // ReadPixels reads from the active render texture, so rt is made active here and the
        // previous one is restored afterwards.
        RenderTexture.active = rt;

        Texture2D image = new Texture2D(rt.width, rt.height);
        image.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
        image.Apply();


        string folderPath = Application.dataPath + "/5 Textures/TallWork/";
        byte[] bytes = image.EncodeToPNG();
        // An existing file with the same index is overwritten, and the folder must already exist
        // or WriteAllBytes throws.
        File.WriteAllBytes(folderPath + "TallworkLOD" + i.ToString() + ".png", bytes);

        cam.targetTexture = null;
        RenderTexture.active = currentActiveRT;
        rt.Release();
        DestroyImmediate(image);
        DestroyImmediate(rt);
    }


    void TakeDepthPicture(int i)
    {
        RenderTexture rt = new RenderTexture(64, 64, 24);
        rt.format = RenderTextureFormat.ARGB32;
        rt.Create();
        cam.targetTexture = rt;
        // With a null tag, every object the camera sees is drawn with m_DepthReplacementShader.
        cam.RenderWithShader(m_DepthReplacementShader, null);

        RenderTexture currentActiveRT = RenderTexture.active;
        RenderTexture.active = rt;

        Texture2D image = new Texture2D(rt.width, rt.height);
        image.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
        image.Apply();


        string folderPath = Application.dataPath + "/5 Textures/TallWork/Depth/";
        byte[] bytes = image.EncodeToPNG();
        File.WriteAllBytes(folderPath + "TallworkLODDepth" + i.ToString() + ".png", bytes);

        cam.targetTexture = null;
        RenderTexture.active = currentActiveRT;
        rt.Release();
        DestroyImmediate(image);
        DestroyImmediate(rt);
    }
}
