/*
 * Renders each gear item of a category to a PNG icon. Each GoX method moves the camera rig to that
 * category's preset position and passes the category's gear list to Go. For each entry, Go
 * destroys every Gear in the scene, attaches the entry's gear to the character and renders a 512
 * by 512 shot named after the entry's prefab. Files go into a folder under the project's data
 * path, which is created on first use.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class SoltanixGearCam : MonoBehaviour
{
    private string folderPath = "5 Textures/GeneratedGearIcons";

    public CharacterGearHandler characterGear;

    public Transform cam;
    public Vector3 headPos;
    public Vector3 torsoPos;
    public Vector3 pantsPos;
    public Vector3 feetPos;

    public new Camera camera;

    void Update()
    {
    }
    void GoHead()
    {
        cam.position = headPos;
        Go(GearDatabase.Instance.GetGearList(Gear.GearType.HEAD));
    }
    void GoTorso()
    {
        cam.position = torsoPos;
        Go(GearDatabase.Instance.GetGearList(Gear.GearType.TORSO));
    }
    void GoLegs()
    {
        cam.position = pantsPos;
        Go(GearDatabase.Instance.GetGearList(Gear.GearType.LEGS));
    }
    void GoShoes()
    {
        cam.position = feetPos;
        Go(GearDatabase.Instance.GetGearList(Gear.GearType.FEET));
    }

    void Go(List<GearDataEntry> gears)
    {
        for (int i = 0; i < gears.Count; i++)
        {
            // Removing all existing Gear objects first leaves only the current entry on the
            // character. The backwards loop with a null check copes with entries destroyed along
            // with a parent.
            Gear[] search = FindObjectsOfType<Gear>();
            for (int index = search.Length - 1; index >= 0; index--)
            {
                if (search[index] != null)
                    DestroyImmediate(search[index].gameObject);
            }

            // A failed attach is logged and the entry is skipped, so no photo is saved under its
            // name.
            try
            {
                characterGear.AttachGear(gears[i].m_gear, true);
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
                continue;
            }

            TakePhoto(gears[i].m_prefab.name);
        }
    }


    private void TakePhoto(string name)
    {
        // A new texture is made for each shot; EncodeRTasPNG releases and destroys it after
        // encoding.
        RenderTexture rt = new RenderTexture(512, 512, 24); // -- Width, Height, DepthBufferBits
        rt.format = RenderTextureFormat.ARGB32;
        camera.targetTexture = rt; // -- Link the camera to this texture
        camera.Render();

        EncodeRTasPNG(rt, TextureFormat.ARGB32, name+".png");
    }

    public string FolderPath
    {
        get
        {
            // In the editor, dataPath is the project's Assets folder, so icons land in Assets/5
            // Textures/GeneratedGearIcons.
            return Application.dataPath + "/" + folderPath;
        }
    }

    public void EncodeRTasPNG(RenderTexture RT, TextureFormat textureFormat, string fileName)
    {
        Texture2D tempTex = new Texture2D(RT.width, RT.height, textureFormat, true);

        // ReadPixels copies from RenderTexture.active, so the target must be made active before
        // the read.
        RenderTexture currentActiveRT = RenderTexture.active;
        RenderTexture.active = RT; // -- Read from the given source texture (the RT)
        tempTex.ReadPixels(new Rect(0, 0, RT.width, RT.height), 0, 0); // -- Readpixels them into tempTex Texture2D
        tempTex.Apply();

        byte[] data = tempTex.EncodeToPNG(); // -- This function can only be applied to Texture2D, thats why we created it previously, it can not be applied to RenderTexture!

        if (!Directory.Exists(FolderPath))
        {
            Directory.CreateDirectory(FolderPath);
        }
        // An existing file with the same name is overwritten, so entries whose prefabs share a
        // name keep only the last icon.
        File.WriteAllBytes(FolderPath + "/" + fileName, data);

        // -- Destroy temporal objects
        DestroyImmediate(tempTex);
        RenderTexture.active = currentActiveRT;
        RT.Release();
        DestroyImmediate(RT);
    }
}
