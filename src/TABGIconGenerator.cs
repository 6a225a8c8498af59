/*
 * Editor tool that photographs pickups one at a time to make icon images. GenerateIcons is a
 * coroutine: for each pickup it spawns a kinematic copy at the origin without its Pickup
 * component. It then waits frame by frame until the next or last flag is set, saving a PNG of the
 * screen whenever screenshot is set. OnRenderImage passes the camera image through shaderMaterial
 * when white icons are wanted, so those captures include that effect.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[ExecuteInEditMode]
public class TABGIconGenerator : MonoBehaviour
{
    Camera m_camera;
    public Material shaderMaterial;
    public bool isWhiteIcons;

    string normalFolder = "Icons";
    string whiteFolder = "WhiteIcons";

    float dst = 2;

    bool next;
    bool last;
    bool screenshot;

    GameObject weapon;

    

    public IEnumerator GenerateIcons(List<Pickup> pickups)
    {
        for (int i = 0; i < pickups.Count; i++)
        {
            weapon = null;

            //Spawn
            weapon = Instantiate(pickups[i].gameObject, Vector3.zero, Quaternion.identity);

            //Prepare
            weapon.GetComponent<Rigidbody>().isKinematic = true;
            Destroy(weapon.GetComponent<Pickup>());

            Debug.Log(weapon);

            //Camera Setup
            transform.parent.position = Vector3.zero;

            dst = 2;

            // The current pickup stays on screen until next or last is raised; screenshot can be
            // raised any number of times meanwhile, and each capture writes to the same file name.
            while (!next && !last)
            {
                if (screenshot)
                {
                    // Waiting for the end of the frame lets rendering finish, so ReadPixels copies
                    // the completed image from the screen.
                    yield return new WaitForEndOfFrame();

                    string foldantz = normalFolder;
                    if (isWhiteIcons)
                    {
                        foldantz = whiteFolder;
                    }

                    if (!Directory.Exists("Assets/" + foldantz + "/"))
                    {
                        Directory.CreateDirectory("Assets/" + foldantz + "/");
                    }

                    // Files are named after the prefab, e.g. a pickup named Pistol gives
                    // Assets/Icons/Pistol.png, or Assets/WhiteIcons/Pistol.png in white mode.
                    string filename = "Assets/"+foldantz+"/" + pickups[i].gameObject.name + ".png";

                    Debug.Log("Screenshot: " + filename);

                    Texture2D texture = new Texture2D(Screen.width, Screen.height);
                    texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
                    texture.Apply();
                    byte[] bytes = texture.EncodeToPNG();
                    File.WriteAllBytes(filename, bytes);

                    screenshot = false;
                }

                yield return null;
            }

            if (last)
            {
                // Together with the loop's i++, this steps back one pickup: at i = 3 it becomes 1,
                // then 2.
                i -= 2;
            }

            // Both flags are cleared so that the next pickup waits for fresh input.
            next = false;
            last = false;
            
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;

            Destroy(weapon);
        }
    }

    private void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        if (shaderMaterial && isWhiteIcons)
        {
            // Blit with a material runs the source image through that material's shader into the
            // destination.
            Graphics.Blit(source, destination, shaderMaterial);
        }
        else
        {
            Graphics.Blit(source, destination);
        }
    }
}
