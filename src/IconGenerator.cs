/*
 * Renders the assigned camera into a 256x256 render texture and writes it as a PNG under the
 * project's data folder, in a subfolder chosen by icon category. Subclasses call TakePhoto after
 * placing the subject. Afterward the camera's target texture is set back to null and the temporary
 * textures are destroyed.
 */
using UnityEngine;

using System.IO;

public class IconGenerator : MonoBehaviour
{
    protected void TakePhoto(string name, IconDirectory directory)
    {
        // The third argument gives a 24-bit depth buffer, so depth testing works during the
        // render.
        RenderTexture RT = new RenderTexture(256, 256, 24);
        RT.format = RenderTextureFormat.ARGB32;
        RT.Create();

        cam.targetTexture = RT;
        cam.Render();

        SaveIcon(RT, name + ".png", directory);


        RT.Release();

        cam.targetTexture = null;
        RT.Release();

        DestroyImmediate(RT);
    }

    private void SaveIcon(RenderTexture RT, string name, IconDirectory directory)
    {
        EncodeRTasPNG(RT, TextureFormat.ARGB32, name, directory);
    }

    public void EncodeRTasPNG(RenderTexture RT, TextureFormat textureFormat, string fileName, IconDirectory directory)
    {
        string path = Application.dataPath;

        switch(directory)
        {
            case IconDirectory.Gear:
                path += "/5 Textures/GeneratedGearIcons";
                break;
            case IconDirectory.ItemSet:
                path += "/5 Textures/GeneratedItemSetIcons";
                break;
            case IconDirectory.Parrot:
                path += "/5 Textures/GeneratedParrotIcons";
                break;
        }

        Texture2D texture = new Texture2D(RT.width, RT.height, textureFormat, true);
        // ReadPixels copies from the active render texture, so RT must be made active before
        // reading.
        RenderTexture.active = RT;
        texture.ReadPixels(new Rect(0, 0, RT.width, RT.height), 0, 0);
        texture.Apply();

        var bytes = texture.EncodeToPNG();

        // Creates the category folder on first use. WriteAllBytes replaces any existing file with
        // the same name.
        if (!System.IO.Directory.Exists(path))
        {
            System.IO.Directory.CreateDirectory(path);
        }

        System.IO.File.WriteAllBytes(path + "/" + fileName, bytes);

        DestroyImmediate(texture);
    }

    /// <summary>
    /// Must be assigned before TakePhoto is called.
    /// </summary>
    public Camera cam;

    public enum IconDirectory
    {
        Gear,
        ItemSet,
        Parrot
    }
}
