/*
 * Makes players look see-through outside the ring by swapping their renderers' shared materials
 * for transparent copies and back. A single scene instance, set in Awake, holds one list of
 * original and copy pairs shared by every player, so each original material is cloned at most
 * once. A player is registered on its first switch outward, which clones any new Standard-shader
 * materials and sets the player's flag; after that both switches only map materials through the
 * list, one way or the other. Awake must run before either static method, or they throw on the
 * null instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class RingPlayerMaterialHandler : MonoBehaviour
{
    public Shader standardShader;

    /// <summary>
    /// Only grows; entries are never removed, so the copies live as long as this component.
    /// </summary>
    List<RingMaterialWrapper> RingMaterialWrappers = new List<RingMaterialWrapper>();

    private static RingPlayerMaterialHandler instance;

    private struct RingMaterialWrapper
    {
        public Material originalMaterial;
        public Material newMaterial;
    }

    void Awake()
    {
        instance = this;
    }

    public static void SwitchToOutsideRing(Player player)
    {
        if (!player.registeredRingMaterials)
            instance.RegisterNewPlayer(player);

        instance.SwapToOutsideMaterials(player);
    }

    /// <summary>
    /// A player never switched outside still has only original materials, so there is nothing to
    /// restore.
    /// </summary>
    public static void SwitchToNormal(Player player)
    {
        if (player.registeredRingMaterials)
            instance.SwapToNormalMaterials(player);
    }

    void SwapToOutsideMaterials(Player player)
    {
        var playerRenderers = player.GetComponentsInChildren<Renderer>();
        for (int r = 0, rLength = playerRenderers.Length; r < rLength; r++)
        {
            // Renderer.sharedMaterials returns a copy of the array, so edits take effect only when
            // the array is assigned back after the loop.
            var mats = playerRenderers[r].sharedMaterials;
            for (int m = 0, length = mats.Length; m < length; m++)
            {
                var mat = mats[m];
                var outsideMaterial = SwapToOutsideMaterial(mat);
                // Materials with no pair, such as ones not using standardShader, stay as they are.
                if (outsideMaterial != null)
                {
                    mats[m] = outsideMaterial;
                }
            }
            playerRenderers[r].sharedMaterials = mats;
        }
    }

    void SwapToNormalMaterials(Player player)
    {
        var playerRenderers = player.GetComponentsInChildren<Renderer>();
        for (int r = 0, rLength = playerRenderers.Length; r < rLength; r++)
        {
            var mats = playerRenderers[r].sharedMaterials;
            for (int m = 0, length = mats.Length; m < length; m++)
            {
                var mat = mats[m];
                var outsideMaterial = SwapToNormalMaterial(mat);
                if (outsideMaterial != null)
                {
                    mats[m] = outsideMaterial;
                }
            }
            playerRenderers[r].sharedMaterials = mats;
        }
    }

    Material SwapToOutsideMaterial(Material mat)
    {
        for (int m = 0; m < RingMaterialWrappers.Count; m++)
        {
            if (RingMaterialWrappers[m].originalMaterial == mat)
            {
                return RingMaterialWrappers[m].newMaterial;
            }
        }
        return null;
    }

    Material SwapToNormalMaterial(Material mat)
    {
        for (int m = 0; m < RingMaterialWrappers.Count; m++)
        {
            if (RingMaterialWrappers[m].newMaterial == mat)
            {
                return RingMaterialWrappers[m].originalMaterial;
            }
        }
        return null;
    }

    /// <summary>
    /// Collects each distinct material using standardShader across all child renderers, then wraps
    /// only those not already paired through another player.
    /// </summary>
    void RegisterNewPlayer(Player player)
    {
        var playerRenderers = player.GetComponentsInChildren<Renderer>();
        List<Material> materials = new List<Material>();

        for (int r = 0; r < playerRenderers.Length; r++)
        {
            for (int m = 0; m < playerRenderers[r].sharedMaterials.Length; m++)
            {
                var mat = playerRenderers[r].sharedMaterials[m];
                if (mat != null && !materials.Contains(mat) && mat.shader == standardShader)
                    materials.Add(mat);
            }
        }

        for (int m = 0; m < materials.Count; m++)
        {
            if (!MaterialAlreadyWrapped(materials[m]))
                RingMaterialWrappers.Add(WrapMaterial(materials[m]));
        }

        player.registeredRingMaterials = true;
    }

    RingMaterialWrapper WrapMaterial(Material material)
    {
        var rmw = new RingMaterialWrapper()
        {
            originalMaterial = material
        };

        // Clones the material so the shared original stays untouched, then switches the copy to
        // the Standard shader's premultiplied-alpha transparent setup, with depth writes off and
        // the transparent render queue 3000.
        Material newMat = Instantiate(material);
        newMat.SetOverrideTag("RenderType", "Transparent");
        newMat.SetInt("_SrcBlend", 1);
        newMat.SetInt("_DstBlend", 10);
        newMat.SetInt("_ZWrite", 0);
        newMat.DisableKeyword("_ALPHATEST_ON");
        newMat.DisableKeyword("_ALPHABLEND_ON");
        newMat.EnableKeyword("_ALPHAPREMULTIPLY_ON");
        newMat.renderQueue = 3000;

        rmw.newMaterial = newMat;

        return rmw;
    }

    bool MaterialAlreadyWrapped(Material mat)
    {
        for (int m = 0; m < RingMaterialWrappers.Count; m++)
        {
            if (RingMaterialWrappers[m].originalMaterial == mat)
                return true;
        }
        return false;
    }

    void OnDestroy()
    {
        // Only the current instance clears the static, so a destroyed duplicate does not unset a
        // live one.
        if (instance == this)
            instance = null;
    }

}
