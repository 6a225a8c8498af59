/*
 * Drives a camera that renders an equipped item into one of three shared render textures, chosen
 * by equip slot. The camera also bobs gently around its starting local position.
 */
using UnityEngine;

public class EquipableCamera : MonoBehaviour {

    /// <summary>
    /// Shared by all instances and loaded once, by the first Awake that finds the first entry
    /// empty.
    /// </summary>
    static RenderTexture[] renderTextures = new RenderTexture[3];

    Camera cam;

    Vector3 pos;

    void Awake()
    {
        pos = transform.localPosition;
        if (renderTextures[0] == null)
        {
            renderTextures[0] = Resources.Load("WeaponTexture01") as RenderTexture;
            renderTextures[1] = Resources.Load("WeaponTexture02") as RenderTexture;
            renderTextures[2] = Resources.Load("WeaponTexture03") as RenderTexture;
        }
    }

    void Update ()
    {
        // Adds a vertical sine sway with a period of about 6.3 seconds and a sideways sway four
        // times slower, each moving at most 0.01 units.
        transform.localPosition = pos + transform.up * Mathf.Sin(Time.time) * 0.01f + transform.right * Mathf.Sin(Time.time * 1f * 0.25f) * 0.01f;
    }

    public void On(Pickup.EquipSlots equipSlot)
    {
        if(cam == null)
        {
            cam = transform.GetComponent<Camera>();
        }
        cam.enabled = true;

        int id = -1;
        // The first enum value is skipped, and the second through fourth map to ids 0 to 2. For
        // example, the third value gets id 1 and WeaponTexture02. Later slots return with the
        // camera enabled but no texture assigned.
        foreach (Pickup.EquipSlots temp in System.Enum.GetValues(typeof(Pickup.EquipSlots)))
        {
            if(id == -1)
            {
                id++;
                continue;
            }

            if (id > 2)
                return;

            if (equipSlot == temp)
            {
                cam.targetTexture = renderTextures[id];
                // Addition binds tighter than shift, so this is (1 << (14 + id)) | (1 << (28 +
                // id)). For id 1, that selects layers 15 and 29.
                cam.cullingMask = 1 << 14 + id | 1 << 28 + id;
                return;
            }

            id++;
        }
    }
}
