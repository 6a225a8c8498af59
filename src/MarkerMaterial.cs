/*
 * Fades a map marker while the local player aims down sights and looks toward it. Each frame the
 * horizontal angle between the camera's view and the direction to the marker gives a value from 0
 * to 1. That value raises the cutoff on the marker's own material copies and lowers the alpha of
 * its texts by the same amount.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MarkerMaterial : MonoBehaviour
{
    public MeshRenderer[] meshRenderers;

    private Material[] mats;

    private TextMeshPro[] texts;

    private void Awake()
    {
        meshRenderers = GetComponentsInChildren<MeshRenderer>();
        texts = GetComponentsInChildren<TextMeshPro>();
        mats = new Material[meshRenderers.Length];
        for (int i = 0; i < meshRenderers.Length; i++)
        {
            // Reading .material gives each renderer its own material instance, so changing the
            // cutoff affects only this marker.
            mats[i] = meshRenderers[i].material;
        }
    }

    private void Update()
    {
        if (Player.localPlayer == null)
        {
            return;
        }
        Vector3 normalized = Player.localPlayer.m_playerCamera.transform.forward;
        Vector3 normalized2 = Player.localPlayer.m_playerCamera.transform.position - base.transform.position;
        normalized.y = 0f;
        normalized2.y = 0f;
        normalized.Normalize();
        normalized2.Normalize();
        // Looking straight at the marker gives a dot of -1 and a value of 6-5 = 1. A dot of -0.9
        // gives 0.4. Anything wider than about 34 degrees clamps to 0.
        float value = (0f - Vector3.Dot(normalized, normalized2)) * 6f - 5f;
        value = Mathf.Clamp01(value);
        value = (Player.localPlayer.input.IsADS ? value : 0f);
        for (int i = 0; i < mats.Length; i++)
        {
            mats[i].SetFloat("_Cutoff", value);
        }
        for (int j = 0; j < texts.Length; j++)
        {
            Color color = texts[j].color;
            // The text fades out as the materials cut away, with alpha equal to 1 minus the value.
            color.a = 1f - value;
            texts[j].color = color;
        }
    }
}
