/*
 * Replaces every material slot on every MeshRenderer under this object's root with one material
 * when GO is called.
 */
using UnityEngine;

public class ChangeMaterial : MonoBehaviour
{
    MeshRenderer[] renderers;
    public Material materialToChangeTo;

    public void GO()
    {
        renderers = transform.root.GetComponentsInChildren<MeshRenderer>();
        for (int i = 0; i < renderers.Length; i++)
        {
            Material[] materials = renderers[i].sharedMaterials;
            for (int j = 0; j < materials.Length; j++)
            {
                materials[j] = materialToChangeTo;
            }
            // sharedMaterials hands back a copy of the array, so the edited array has to be
            // assigned back to take effect.
            renderers[i].sharedMaterials = materials;
        }
    }
}
