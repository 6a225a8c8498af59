/*
 * Offers public actions that bulk-edit every Terrain in the open scene. They move the terrain
 * root, rewrite grass detail prototypes from parallel arrays and swap terrain layers. They also
 * run collision, settling and smoothing on scene helper components. GetTerrains refreshes the
 * cached terrain list and puts each terrain on layer 12 before the grass and texture passes.
 */
using UnityEngine;

public class TerrainFixer : MonoBehaviour
{
    public float windSpeed = 0.2f;
    public float detailDensity = 1f;
    public LayerMask terrainMask;

    public float minSize = 1;
    public float maxSize = 1;

    public TreeReplacement[] treeReplacements;

    /// <summary>
    /// These three arrays are indexed by detail prototype, so each needs at least as many entries
    /// as any terrain has prototypes.
    /// </summary>
    public Texture2D[] detailTextures;
    public Color[] detailColor;
    public float[] detailSizeMultiplier;
    public TerrainLayerReplacement[] groundLayers;

    public Color grassTint;
    public bool billboard;

    Terrain[] terrains;

    public void FixTerrain()
    {
        // Moves the root of whichever terrain FindObjectOfType returns. Any other terrains under
        // that root move with it.
        FindObjectOfType<Terrain>().transform.root.transform.position = new Vector3(-1024, 98, -1024);
    }

    public void FixGrass()
    {
        GetTerrains();

        for (int i = 0; i < terrains.Length; i++)
        {
            for (int j = 0; j < terrains[i].terrainData.detailPrototypes.Length; j++)
            {
                // The array is read, edited and assigned back to terrainData so the change is
                // applied to the terrain.
                var detailPrototypes = terrains[i].terrainData.detailPrototypes;

                detailPrototypes[j].prototypeTexture = detailTextures[j];
                detailPrototypes[j].dryColor = detailColor[j];
                // The healthy color is the dry color scaled by 0.98, so a value of 0.5 becomes
                // 0.49. Alpha is scaled as well.
                detailPrototypes[j].healthyColor = detailColor[j] * 0.98f;
                // Sizes are the base range times the per-prototype multiplier. For example,
                // minSize 1, maxSize 2 and multiplier 1.5 give sizes from 1.5 to 3.
                detailPrototypes[j].maxHeight = maxSize * detailSizeMultiplier[j];
                detailPrototypes[j].maxWidth = maxSize * detailSizeMultiplier[j];
                detailPrototypes[j].minHeight = minSize * detailSizeMultiplier[j];
                detailPrototypes[j].minWidth = minSize * detailSizeMultiplier[j];
                detailPrototypes[j].renderMode = billboard ? DetailRenderMode.GrassBillboard : DetailRenderMode.VertexLit;

                terrains[i].terrainData.detailPrototypes = detailPrototypes;
            }

            // A single windSpeed value drives both the waving strength and the waving amount.
            terrains[i].terrainData.wavingGrassStrength = windSpeed;
            terrains[i].terrainData.wavingGrassAmount = windSpeed;
            terrains[i].terrainData.wavingGrassTint = grassTint;
            terrains[i].detailObjectDensity = detailDensity;
        }
    }

    public void FixTrees()
    {
        
    }

    public void ReplaceLayer(Transform checkedTransform, TreeReplacement replacementLayer)
    {
        
    }

    public void FixTextures()
    {
        GetTerrains();

        for (int i = 0; i < terrains.Length; i++)
        {
            var current = terrains[i].terrainData.terrainLayers;

            for(int j = 0; j < current.Length; j++)
            {
                // Only the first groundLayers.Length layers can be swapped, and only entries with
                // replace set. All other layers keep their current value.
                if(j < groundLayers.Length && groundLayers[j].replace)
                current[j] = groundLayers[j].layer;
            }

            terrains[i].terrainData.terrainLayers = current;
        }
    }

    void GetTerrains()
    {
        terrains = FindObjectsOfType<Terrain>();
        for (int i = 0; i < terrains.Length; i++)
        {
            // A side effect of every pass that calls this method.
            terrains[i].gameObject.layer = 12;
        }
    }

    public void FixCollision()
    {
        var trees = FindObjectsOfType<TerrainCollidable>();

        for (int j = 0; j < trees.Length; j++)
        {
            // Objects with moveAround set call MoveAround four times before Collide. The others
            // only Collide.
            if (trees[j].moveAround)
            {
                trees[j].MoveAround();
                trees[j].MoveAround();
                trees[j].MoveAround();
                trees[j].MoveAround();
            }
            trees[j].Collide();
        }
    }

    public void FixSettle()
    {
        var trees = FindObjectsOfType<TerrainCollidable>();

        for (int j = 0; j < trees.Length; j++)
        {
            trees[j].Settle();
        }
    }

    public void FixSmoothing()
    {
        var smoothers = FindObjectsOfType<SmoothTerrainUnderBuilding>();

        for (int j = 0; j < smoothers.Length; j++)
        {
            smoothers[j].Go();
        }
    }
}
